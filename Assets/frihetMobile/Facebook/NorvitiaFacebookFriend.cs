/*
 * Plain data holder for one Facebook user: the composed uid, the server id, display name, picture
 * URL, stars and the spawned FriendItem.
 */
using Norvitia;
using Norvitia.DragonCommon;
using UnityEngine;

public class	NorvitiaFacebookFriend
{
	public	string			uid;
	/// <summary>
	/// -1 means the server has not assigned an id yet. The merge code in FacebookBehaviour depends
	/// on this default.
	/// </summary>
	public	int				did	= -1;

	public	string			name;
	public	string			pic_square;

	public	FriendItem	friendItem;
	
	public int			stars;
	
	public	NorvitiaFacebookFriend ()
	{
	}

	public NorvitiaFacebookFriend ( string theName, int theStars ) 
	{
		name	= theName;
		stars	= theStars;
	}
}
