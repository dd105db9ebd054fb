/*
 * UI component for one friend row that tracks press and release through a tk2dUIItem. When a
 * release comes within half a second of the press and no click event has fired since that press,
 * it runs its own click handling.
 */
using UnityEngine;
using Norvitia;



public	class	FriendItem : MonoBehaviour
{
	public const float	MOVE_LENGTH	= 10.0f;
	
	public	tk2dBaseSprite			SpriteStar;
	public	tk2dSlicedSprite		SpriteBackground;

	public	tk2dSpriteFromTexture	SpriteTexture;
	public	tk2dTextMesh			LabelName;
	public	tk2dTextMesh			LabelPosition;
	public	tk2dTextMesh			LabelStars;
	
	public 	NorvitiaDownloadTexture 	DownloadTexture;
	public	tk2dUIItem					uiItem;

	
	private	float					downTime;
	
	private	Vector3					downPosition					= Vector3.zero;
	
	private	bool					didClickThisFrame;
	
	void	OnEnable ()
	{
		uiItem.OnDownUIItem			+= OnDown;
		uiItem.OnReleaseUIItem		+= OnRelease;
		uiItem.OnClickUIItem		+= OnClick;
	}

	void	OnDisable ()
	{
		uiItem.OnDownUIItem			-= OnDown;
        uiItem.OnReleaseUIItem		-= OnRelease;
        uiItem.OnClickUIItem		-= OnClick;
	}
	
	void 	OnDown ( tk2dUIItem theUIItem )
	{
		// Cleared on each press, so OnRelease can tell whether OnClick already fired for this
		// press.
		didClickThisFrame	= false;
		downPosition		= Globals.GetMousePosition ( 0.0f );
		downTime			= Time.time;
	}
	
	void 	OnRelease ( tk2dUIItem theUIItem )
	{
		if ( !didClickThisFrame )
	    {
			// Only perform this in case on of the OnClick button events didn't trigger.
			if ( ( Time.time - downTime ) < 0.5f ) // Max 0.5 sek.
			{
				OnClick ( theUIItem );
			}
		}
	}
	
	void 	OnClick ( tk2dUIItem theUIItem )
	{
		didClickThisFrame	= true;
	}
}
