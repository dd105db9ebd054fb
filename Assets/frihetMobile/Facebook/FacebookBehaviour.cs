/*
 * Signs the player in to Facebook, loads the player's profile and friend list, and syncs them with
 * the game's server for ids and star scores. Startup or Connect leads to Login, and then
 * EventLoginSuccessfull sends two graph requests whose callbacks can arrive in either order. Each
 * callback sets its own loaded flag and checks the other one, so whichever finishes second merges
 * the player into the friends array. After that come GetIds and UpdateList, which spawn pooled
 * FriendItem objects. Server replies come back through the DragonEvent* handlers, and each handler
 * retries once on a retryable failure. Platform subclasses supply the Do* calls.
 */
using System;
using UnityEngine;
using PathologicalGames;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using Norvitia;
using Norvitia.DragonCommon;

public abstract class FacebookBehaviour : MonoBehaviour
{
	public enum	FACEBOOK_ERROR_TYPE
	{
		LOGIN	= 0,
		GETCURRENTPLAYER,
		GETFRIENDS,
		REAUTHORIZEWRITEPERMISSIONS
	}
	
	/// <summary>
	/// Protected so that only platform subclasses, which are placed in the scene as the component,
	/// create instances.
	/// </summary>
	protected FacebookBehaviour (){	}
	
	private const int	Size						= 256;
	private static FacebookBehaviour	s_Instance	= null;
	/// <summary>
	/// Finds the scene's component on first access and caches it. When none exists it returns null,
	/// and only logs a message in the editor.
	/// </summary>
	public static FacebookBehaviour	Instance
	{
		get
		{
			if ( s_Instance == null )
			{
				s_Instance = FindObjectOfType (typeof ( FacebookBehaviour ) ) as FacebookBehaviour;
				if (s_Instance == null && Application.isEditor)
				{
					Globals.Log ( "Could not locate a FacebookBehaviour object. You have to have exactly one FacebookBehaviour in the scene." );
				}
			}
			return s_Instance;
		}
	}
	
	public Transform PrefabFriendItem;

	public NorvitiaFacebookFriend currentPlayer;
	public NorvitiaFacebookFriend[] friends;
	public bool userRequestedLogin;
		
	/// <summary>
	/// These three flags are reset on each successful login. They let the two fetch callbacks,
	/// which can arrive in either order, find out whether the other has arrived and whether the
	/// merge has run.
	/// </summary>
	private bool	currentPlayerLoaded;
	private bool	friendsLoaded;
	private bool	hasMergedLists;	
	/// <summary>
	/// Starts false, so the first Startup logs in without a server check. A LOGIN error sets it,
	/// and a successful login clears it.
	/// </summary>
	private bool	checkInternetConnection;
	
	/// <summary>
	/// Each server request is retried at most once. Its counter goes back to zero on success or
	/// after the final failure.
	/// </summary>
	private const int	MAX_RETRY_COUNT						= 1;
	private	bool		retriedLogin;	
	private	int			retryCountRegisterNewUser;
	private	int			retryCountUploadScore;
	private	int			retryCountGetIds;
		
	
    public void	Awake ()
    {
		// Keeps this component alive across scene loads, so login state and the friends array
		// survive a scene change.
		DontDestroyOnLoad ( gameObject );
    }
	
	public void	Startup ()
	{
		// The Android subclass reads this flag on session open and only then forwards to
		// EventLoginSuccessfull.
		userRequestedLogin	= true;
		if ( checkInternetConnection )
		{
			DragonConnection.CheckServerConnection ( EventInternetAvailable, EventInternetUnavailable );
		}
		else
		{
			EventInternetAvailable ();
		}
	}
	
	public void Connect ()
	{
		Login ();
	}
	
	public void Login ()
	{
	    // With the base DoIsSessionValid returning false, this always falls through to DoLogin
	    // unless a subclass overrides it.
	    if ( DoIsSessionValid () )
		{
	    	EventLoginSuccessfull ();
			return;
		}
		
		DoLogin ();
	}
	
	public void Logout ()
	{
		DoLogout ();
	}
	
	public bool IsFacebookEnabledOnDevice ()
	{
		// A CurrentPlayerDID of -1 means the server has not registered this device's player yet.
		return Globals.TheOptions.CurrentPlayerDID > -1;
	}
	
	public void ClearFacebookOnDevice ()
	{
		Globals.TheOptions.CurrentPlayerDID = -1;
	}
		

	public void EventInternetAvailable ()
	{
		Connect ();	
	}
	
	public void EventInternetUnavailable ( bool failedOnImmediateCheck )
	{
		EventFacebookError( FACEBOOK_ERROR_TYPE.LOGIN, "Manual error. No internet: " + failedOnImmediateCheck );
	}
	

    public void EventLoginSuccessfull ()
    {	
        Globals.Log ( "EventLoginSuccessfull" );
		
		checkInternetConnection	= false;
		
		currentPlayerLoaded	= false;
		friendsLoaded		= false;
		hasMergedLists		= false;
			
		Globals.TheOptions.EnabledFacebook	= true;
		// Shows the waiting state on the friends screen only if that screen is open.
		if ( SceneMain.Instance.TheFriendsBehaviour.IsActive )
		{
			SceneMain.Instance.TheFriendsBehaviour.StartWaiting ();
		}
		
		// Both requests are sent at once. With the base DoFqlRequest, or when the Android session
		// is invalid, neither callback ever runs and both loaded flags stay false.
		DoFqlRequest ( "me/?fields=id,first_name,middle_name,picture", EventFacebookCurrentPlayerFetched );
		DoFqlRequest ( "me/friends?fields=installed,id,first_name,middle_name,picture&limit=100", EventFacebookFriendListFetched );
    }
	
    public void EventFacebookReauthorizeWritePermissionsSuccessfull ()
    {
    }
	
    public void EventFacebookError ( FACEBOOK_ERROR_TYPE errorType, string message )
    {
		var sb = string.Empty;
		switch ( errorType )
		{
			case FACEBOOK_ERROR_TYPE.LOGIN:
				sb = "Login error. ";
				break;
	
			case FACEBOOK_ERROR_TYPE.GETFRIENDS:
				sb = "GetFriends error. ";
				break;

			case FACEBOOK_ERROR_TYPE.GETCURRENTPLAYER:
				sb = "GetCurrentPlayer error. ";
				break;
			
			case FACEBOOK_ERROR_TYPE.REAUTHORIZEWRITEPERMISSIONS:
				sb = "ReauthorizeWritePermissions error.";
				break;		
		}
				
		Globals.Log ( "EventFacebookError: " + sb + message );
		
		// Only login errors notify the friends screen and turn on the connectivity check for the
		// next Startup. Fetch errors are only logged here and handled by their callers.
		if ( errorType == FACEBOOK_ERROR_TYPE.LOGIN )
		{
			if ( SceneMain.Instance.TheFriendsBehaviour.IsActive )
			{
				SceneMain.Instance.TheFriendsBehaviour.ConnectionError ();
			}
			checkInternetConnection	= true;
		}
    }	
	
	public void EventFacebookCurrentPlayerFetched ( string error, object result )
	{
		Globals.Log ( "EventFacebookCurrentPlayerFetched" );
		// Set before any checks, so a failed fetch still counts as arrived when the friends
		// callback tests this flag.
		currentPlayerLoaded	= true;
		if ( result == null )
		{
			EventFacebookError( FACEBOOK_ERROR_TYPE.GETCURRENTPLAYER, error );
			
			if ( friendsLoaded )
			{
				JointPlayerFriendsErrorChecking ( error );
			}
			
			return;
		}
		
		var sb			= string.Empty;
    	// Wraps the single user object as {"data":[...]} so that ParseFacebookUserInfo can read it
    	// the same way as the friend list.
    	sb				= "{ \"data\": [ " + Prime31.Json.jsonEncode( result ) + " ] }";
		result			= Prime31.Json.jsonDecode( sb );
		var tmpFriends	= ParseFacebookUserInfo ( result, true );
		
		if ( ( tmpFriends != null ) && ( tmpFriends.Length > 0 ) && ( tmpFriends[0] != null ) )
		{	
			FriendItem tmpFriendItem	= null;
			// Keeps the FriendItem already spawned for the previous player object, so a new login
			// does not spawn a second UI item for the player.
			if ( ( currentPlayer != null ) && ( currentPlayer.friendItem != null ) )
			{
				tmpFriendItem	= currentPlayer.friendItem;
			}
			currentPlayer	= null;
			currentPlayer	= tmpFriends[0];
			tmpFriends[0]	= null;
			tmpFriends		= null;
			if ( tmpFriendItem != null )
			{
				currentPlayer.friendItem	= tmpFriendItem;
			}
		}
		else
		{
			EventFacebookError( FACEBOOK_ERROR_TYPE.GETCURRENTPLAYER, error );
			
			if ( friendsLoaded )
			{
				JointPlayerFriendsErrorChecking ( error );
			}
			
			return;
		}

		LoadStoredScoresForCurrentPlayer ();
	
		var FirstTimeLogin = false;
		// If there is no stored server id yet, this is treated as a first login and the player is
		// registered. Otherwise the stored id is copied onto the new player object.
		if ( Globals.TheOptions.CurrentPlayerDID == -1 )
		{
			FirstTimeLogin = true;
		}
		
		if ( FirstTimeLogin )
		{
			RegisterNewUser ();
		}
		else
		{
			currentPlayer.did	= Globals.TheOptions.CurrentPlayerDID;
		}

		// Only merges when the friend list has already arrived. If it has not,
		// EventFacebookFriendListFetched merges later.
		if ( !hasMergedLists && friendsLoaded )
		{
			MergePlayerAndFriendsList ();
		}
	}
	
	private NorvitiaFacebookFriend	ParseFacebookCurrentUserInfo ( string text )
	{
		var player		= new NorvitiaFacebookFriend ();
		var firstName	= ParseTextRegex( "first_name", text );
		var middleName	= ParseTextRegex( "middle_name", text );
		var id			= ParseTextRegex( "id", text );
		var url			= ParseTextRegex( "url", text );

		player.name			= firstName;
		// The uid is the parsed id with the text of Size appended, so for an id of 42 the uid is
		// "42256". Matches between friends compare this composed value.
		player.uid			= id + Size.ToString ();
		player.pic_square	= url;
		// The middle name is appended after a space only when the regex found one.
		if ( middleName.Length >= 1 )
		{
			player.name	= player.name + " " + middleName;
		}

		return player;
	}
	
	private void EventFacebookFriendListFetched ( string error, object result )
	{
		Globals.Log ( "EventFacebookFriendListFetched" );
		
		// Marked as arrived before checking the result, so the player callback can detect a
		// failure here.
		friendsLoaded	= true;
		
		if ( result == null )
		{
			EventFacebookError( FACEBOOK_ERROR_TYPE.GETFRIENDS, error );
			
			if ( currentPlayerLoaded )
			{
				JointPlayerFriendsErrorChecking ( error );
			}
			
			return;
		}
		
		// On the first fetch the parsed array is taken as it is. On a later fetch the new array
		// replaces the old one but keeps per-friend state.
		if ( ( friends == null ) || ( friends.Length == 0 ) )
		{
			friends	= ParseFacebookUserInfo ( result, false );
			if ( friends == null )
			{
				EventFacebookError( FACEBOOK_ERROR_TYPE.GETFRIENDS, error );
				
				if ( currentPlayerLoaded )
				{
					JointPlayerFriendsErrorChecking ( error );
				}
				
				return;
			}
		}
		else	
		{
			var tmpFriends	= ParseFacebookUserInfo ( result, false );
			if ( tmpFriends == null )
			{
				EventFacebookError( FACEBOOK_ERROR_TYPE.GETFRIENDS, error );
				
				if ( currentPlayerLoaded )
				{
					JointPlayerFriendsErrorChecking ( error );
				}
				
				return;
			}
			else
			{
				var lastFriends	= friends;
				friends 		= tmpFriends;
				// Copies stars and the spawned FriendItem from old entries with the same uid. It
				// copies did only when the new entry still has the default of -1, so fresh data is
				// not overwritten.
				foreach ( var f1 in lastFriends )
				{
					foreach ( var f2 in friends )
					{
						if ( ( f1 != null ) && ( f2 != null ) && ( f1.uid == f2.uid ) )
						{
							f2.stars		= f1.stars;
							f2.friendItem	= f1.friendItem;
							if ( f2.did == - 1 )
							{
								f2.did	= f1.did;
							}
						}
					}
				}
				lastFriends	= null;
				tmpFriends	= null;
			}
		}

		// Merge
		if ( !hasMergedLists && currentPlayerLoaded )
		{
			MergePlayerAndFriendsList ();
		}
	}
	
	public	void	JointPlayerFriendsErrorChecking ( string error )
	{
		// retriedLogin is not cleared anywhere in this class, so at most one logout and relogin
		// happens per instance. Later failures only show the connection error.
		if ( !retriedLogin )
		{
			Debug.Log ( "Failed retrieving player/friends. Re-trying login once." );
			retriedLogin	= true;
			Logout ();
			Connect ();
		}
		else if ( SceneMain.Instance.TheFriendsBehaviour.IsActive )
		{
			SceneMain.Instance.TheFriendsBehaviour.ConnectionError ();
		}
	}
	
    private NorvitiaFacebookFriend[]	ParseFacebookUserInfo ( object result, bool isGettingCurrentPlayer )
    {
		// Parse some user info and insert given friend list
		if ( result == null )
		{
			return null;
		}
		
		var res2		= result as IDictionary <string, object>;
		if ( res2 == null )
		{
			Debug.Log ( "ParseFacebookUserInfo: Received unknown data type: " + result.GetType () );
			return null;
		}

		NorvitiaFacebookFriend[]	tmpFriends		= null;
		// Only the "data" key is read, compared without regard to case. Any other key is skipped.
		foreach ( System.Collections.Generic.KeyValuePair < string, object> kvp3 in res2 )
		{
			if ( kvp3.Key.ToLower () != "data" )
			{
				continue;
			}

			var data			= kvp3.Value as IList <object>;
			if ( data == null )
			{
				Debug.Log ( "ParseFacebookUserInfo: Received unknown data type (II): " + kvp3.Value.GetType () );
				return null;
			}

			if ( isGettingCurrentPlayer )
			{
				// The current player's data must hold at most one entry, otherwise the whole parse
				// fails.
				if ( data.Count > 1 )
				{
					return null;
				}
				tmpFriends		= new NorvitiaFacebookFriend[data.Count];
			}
			else
			{
				// The friend array gets one extra null slot at the end, which
				// MergePlayerAndFriendsList fills with the current player. For example, 3 friends
				// give an array of length 4.
				tmpFriends		= new NorvitiaFacebookFriend[data.Count + 1];
			}

			var count			= 0;
			foreach ( var value in data )
			{
				var dict		= value as IDictionary <string, object>;				
				if ( dict == null )
				{
					Debug.Log ( "ParseFacebookUserInfo: Received unknown data type (III): " + value.GetType () );
					return null;
				}
				
				if ( count < tmpFriends.Length )
				{
					// Each entry is handed to ParseFacebookCurrentUserInfo as its ToString text,
					// and fields are pulled out by regex.
					tmpFriends[count]	= ParseFacebookCurrentUserInfo ( value.ToString() );
					count++;
				}
			}
		}

		return tmpFriends;
    }
	
	private string	ParseTextRegex ( string field, string text )
	{
		try
		{
			// Matches "field": with optional spaces, then a value in double quotes, and captures
			// the value in group 2. Values that are not quoted do not match, and the first match
			// in the text wins.
			var r	= new Regex ( "\"" + field.ToLower () + "\":(\\s*)\"([^\"]*)\"" );
			var m	= r.Match ( text );
			if ( ( m != null ) && ( m.Success ) )
			{
				if ( m.Groups.Count >= 3 )
				{
					return m.Groups[2].Value;
				}
			}
		}
		catch ( Exception )
		{
		}
		// A field that is missing, or any regex exception, gives an empty string, never null.
		return string.Empty;
	}
	
	private void	MergePlayerAndFriendsList ()
	{
		// Set first, so the merge runs once per login even when friends is null and the method
		// returns early.
		hasMergedLists	= true;
				
		var merged		= false;
		if ( friends == null )
		{
			return;	
		}
		
		// Puts the current player into the first slot that is either null or holds the same uid,
		// and only once. With friends [A, B, C, null], the player goes into slot 3 unless A, B or
		// C has the player's uid.
		for ( var i = 0; i < friends.Length; i++ )
		{
			if ( !merged )
			{
				if ( friends [ i ] == null )
				{
					if ( currentPlayer != null )
					{
						friends [ i ]	= currentPlayer;
						merged			= true;
					}
				}
				else
				{
					if ( ( currentPlayer != null ) && ( friends [ i ].uid == currentPlayer.uid ) )
					{
						if ( friends[i].friendItem != null )
						{
							// Keeps the UI item that was already spawned for the friend entry
							// being replaced.
							currentPlayer.friendItem	= friends[i].friendItem;
						}
						friends [ i ]	= currentPlayer;
						merged			= true;
					}
				}
			}
		}
		

		// Asks the server for ids only when this device already has a server id. On a first login,
		// GetIds is called from DragonEventRegisterNewUser after registration instead.
		if ( Globals.TheOptions.CurrentPlayerDID > -1 )
		{
			GetIds ();
		}
		
    	UpdateList ();		
	}
	
    public void	UpdateList ()
    {
		// Friend UI objects are created only after the device player has a server id.
		if ( Globals.TheOptions.CurrentPlayerDID > -1 )
		{	
	    	CreateFriendListGameObject ();
		}

		if ( SceneMain.Instance.TheFriendsBehaviour.IsActive )
		{
        	SceneMain.Instance.TheFriendsBehaviour.CreateScreen ();			
		}
    }
	
	private void LoadStoredScoresForCurrentPlayer ()
	{
		// Only overwrite stored score information if it is older.
		if ( ( currentPlayer != null ) && ( Globals.TheOptions != null ) )
		{
			// Only raises the player's stars to the stored count and never lowers them. For
			// example, 5 stars with a stored 8 become 8.
			if ( currentPlayer.stars < Globals.TheOptions.StarsCount )
			{
				currentPlayer.stars	= Globals.TheOptions.StarsCount;
			}
		}
	}
	
	private	void	CreateFriendListGameObject ()
	{
		if ( friends != null )
		{
			// Instantiate gameObjects
			var pool	= PoolManager.Pools [ "PoolMain" ];
			foreach ( var f in friends )
			{
				// Skips friends that already have a FriendItem, so repeated UpdateList calls do
				// not spawn duplicates.
				if ( ( f != null ) && ( f.friendItem == null ) )
		    	{	
					var t	= pool.Spawn ( PrefabFriendItem );
					// New items are parked at the hidden position, and the friends screen is left
					// to place them.
					t.localPosition				= SceneMain.POSITION_COMPLETELY_HIDDEN;
					var i						= t.GetComponent<FriendItem> ();
					f.friendItem				= i;

					if ( !string.IsNullOrEmpty ( f.pic_square ) )
					{
						i.DownloadTexture.url	= f.pic_square;
						i.DownloadTexture.DownloadTexture ();
					}

					SceneMain.Instance.TheFriendsBehaviour.ListFriendItems.Add ( i );
				}
			}
		}
	}

	public	void	RegisterNewUser ( bool delayed = false )
	{	
		var tmpDragonConnection	= new DragonConnection ( DragonEventRegisterNewUser );
		// The result arrives in DragonEventRegisterNewUser. A retry from that handler passes
		// delayed as true.
		tmpDragonConnection.RequestRegisterNewUser ( currentPlayer.uid, delayed );
		if ( SceneMain.Instance.TheFriendsBehaviour.IsActive )
		{
			SceneMain.Instance.TheFriendsBehaviour.StartWaiting ();		
		}
	}
	
	public	void	UploadScore ( bool delayed = false )
	{		
		var tmpDragonConnection	= new DragonConnection ( DragonEventUploadScore );
		tmpDragonConnection.RequestUploadScore ( delayed );
	}
	
	public	void	GetIds ( bool delayed = false )
	{
		var ids						= GetLocalFriendIDs ();
		
		var tmpDragonConnection		= new DragonConnection ( DragonEventGetIds );
		tmpDragonConnection.RequestGetIds ( ids, delayed );
	}
	
	private	Up_GetIds[]	GetLocalFriendIDs ()
	{
		// Expects friends to be non-null. Non-null entries are packed at the front, and any
		// remaining slots stay null.
		var ids			= new Up_GetIds [ friends.Length ];
		var count		= 0;
		for ( var i = 0; i < friends.Length; i++ )
		{
			if ( friends[i] != null )
			{
				ids [ count ]	   		= new Up_GetIds ();
				ids [ count ].id   		= friends[i].did;
				ids [ count ].uid  		= friends[i].uid;
				count++;
			}
		}
			
		return ids;
	}
	
	// Dragon events
	
	public	void	DragonEventRegisterNewUser ( string response, bool isHttpError )
	{		
		var retry	= false;
		var code	= -1;
		try
		{
			if ( isHttpError )
			{
				retry	= true;
				throw new Exception ( "HTTP error: " + response );
			}
			
			Down_RegisterNewUser [] tmp	= null;
			// If the response has zero records, tmp[0] below throws and lands in the catch with
			// retry false.
			var count					= kSerializable.DeserializeCount ( response );
			tmp							= new Down_RegisterNewUser [ count ];
			for ( var i = 0; i < count; i++ )
			{
				tmp [ i ]				= new Down_RegisterNewUser ();
			}
			kSerializable.DeserializeFillData ( tmp );
			
			code			= tmp [ 0 ].code;
			// Code 10 is success: it stores both server ids and adopts the server score if that is
			// higher. Code 1 and HTTP errors are retried once, and any other code fails without a
			// retry.
			if ( code == 10 )
			{
				Globals.TheOptions.CurrentPlayerDID		= tmp [ 0 ].did;
				Globals.TheOptions.CurrentPlayerDID2	= tmp [ 0 ].did2;
				
				if ( tmp [ 0 ].score > Globals.TheOptions.StarsCount )
				{
					Globals.TheOptions.StarsCount	= tmp [ 0 ].score;
					LoadStoredScoresForCurrentPlayer ();
				}
			}
			else if ( code == 1 )
			{
				retry	= true;
				throw new Exception ( "Retry, code = 1" );				
			}
			else
			{
				throw new Exception ( "Login error: " + response );
			}

			retryCountRegisterNewUser	= 0;				
		
			// After registration the device id exists, so ids can now be fetched and the list
			// built.
			GetIds ( false );
			
			UpdateList ();
		}
		catch ( Exception ex )
		{
			if ( ( retry ) && ( retryCountRegisterNewUser < MAX_RETRY_COUNT ) )
			{
				Debug.Log ( "Retrying DragonEventRegisterNewUsere" );
				retryCountRegisterNewUser++;
				RegisterNewUser ( true );
			}
			else
			{
				Debug.Log ( "DragonEventRegisterNewUsere error: " + ex.Message );
				retryCountRegisterNewUser	= 0;				
			}
		}
	}
	
	public	void	DragonEventUploadScore ( string response, bool isHttpError )
	{		
		var retry	= false;
		var code	= -1;
		try
		{		
			if ( isHttpError )
			{
				retry	= true;
				throw new Exception ( "HTTP error: " + response );
			}
			
			Down_UploadScore [] tmp		= null;
			var count					= kSerializable.DeserializeCount ( response );
			tmp							= new Down_UploadScore [ count ];
			for ( var i = 0; i < count; i++ )
			{
				tmp [ i ]				= new Down_UploadScore ();
			}
			kSerializable.DeserializeFillData ( tmp );
			
			code			= tmp [ 0 ].code;
			// Both 10 and 1 count as success here, so only HTTP errors lead to a retry.
			if ( ( code != 10 ) && ( code != 1 ) )
			{
				throw new Exception ( "Login error: " + response );
			}

			retryCountUploadScore	= 0;				
		}
		catch ( Exception ex )
		{
			if ( ( retry ) && ( retryCountUploadScore < MAX_RETRY_COUNT ) )
			{
				Debug.Log ( "Retrying DragonEventUploadScore" );
				retryCountUploadScore++;
				UploadScore ( true );
			}
			else
			{
				Debug.Log ( "DragonEventUploadScore error: " + ex.Message );
				retryCountUploadScore	= 0;				
			}
		}
	}
	
	public	void	DragonEventGetIds ( string response, bool isHttpError )
	{
		var retry								= false;
		try
		{
			if ( isHttpError )
			{
				retry	= true;
				throw new Exception ( "HTTP error: " + response );
			}
			
			Down_GetIds [] tmpGetIds				= null;			
			var count								= kSerializable.DeserializeCount ( response );
			tmpGetIds								= new Down_GetIds [ count ];
			for ( var i = 0; i < count; i++ )
			{
				tmpGetIds [ i ]						= new Down_GetIds ();
			}
			
			kSerializable.DeserializeFillData ( tmpGetIds );
			
			for ( var i = 0; i < tmpGetIds.Length; i++ )
			{
				if ( tmpGetIds [ i ] != null )
				{
					NorvitiaFacebookFriend	f			= null;
					
					// Each record is matched by uid when it has one, and otherwise by id when the
					// id is above -1. FindFriendUsingDID also rejects ids below 1, so an id of 0
					// matches nothing.
					if ( !string.IsNullOrEmpty ( tmpGetIds [ i ].uid ) )
					{
						f				= FindFriendUsingUID ( tmpGetIds [ i ].uid );
					}
					else if ( tmpGetIds [ i ].id > -1 )
					{
						f				= FindFriendUsingDID ( tmpGetIds [ i ].id );				
					}
					
					if ( f != null )
					{
						// Update ids
						var	score	= tmpGetIds [ i ].score;
						f.did		= tmpGetIds [ i ].id;
						
						// A score of -1 means no score, and stars are only ever raised.
						if ( ( score != -1 ) && ( f.stars < score ) )
						{
							f.stars	= score;
						}
						
						// Compares against the did just assigned, so the stored star count also
						// rises when this record is the device player.
						if ( ( f.did == Globals.TheOptions.CurrentPlayerDID ) && ( Globals.TheOptions.StarsCount < score ) )
						{
							Globals.TheOptions.StarsCount	= score;
						}
					}
				}			
			}
			retryCountGetIds	= 0;

			UpdateList ();
		}
		catch ( Exception ex )
		{
			if ( ( retry ) && ( retryCountGetIds < MAX_RETRY_COUNT ) )
			{
				Debug.Log ( "Retrying DragonEventGetIds" );
				retryCountGetIds++;
				GetIds ( true );
			}
			else
			{
				Debug.Log ( "DragonEventGetIds Error: " + ex.Message );
				retryCountGetIds	= 0;
			}
		}
	}

	private	NorvitiaFacebookFriend	FindFriendUsingDID ( int did )
	{
		if ( friends == null )
		{
			return null;
		}
		// Ids below 1 are never looked up, which also excludes the -1 default.
		if ( did < 1 )
		{
			return null;
		}
		for ( var i = 0; i < friends.Length; i++ )
		{
			if ( friends [ i ] == null )
			{
				continue;
			}
			var tmp	= friends [ i ];
			if ( ( tmp != null ) && ( tmp.did == did ) )
			{
				return tmp;
			}
		}
		return null;
	}
	
	private	NorvitiaFacebookFriend	FindFriendUsingUID ( string uid )
	{
		if ( friends == null )
		{
			return null;
		}
		if ( string.IsNullOrEmpty ( uid ) )
		{
			return null;
		}
		// Linear scan that returns the first friend whose uid is equal.
		for ( var i = 0; i < friends.Length; i++ )
		{
			if ( friends [ i ] == null )
			{
				continue;
			}
			var tmp	= friends [ i ];
			if ( ( tmp != null ) && ( tmp.uid == uid ) )
			{
				return tmp;
			}
		}
		return null;
	}


    /// <summary>
    /// Base defaults do nothing. A subclass that does not override them, such as the iOS one, never
    /// logs in and never fetches.
    /// </summary>
    public virtual bool DoIsSessionValid ()
    {
        return false;
    }

    public    virtual    string	DoGetAccessToken ()
    {
        return string.Empty;
    }

    public virtual void DoSetup ()
    {
    }

    public virtual void DoInit ()
    {
    }

    public virtual void DoLogin ()
    {
    }

    public    virtual    void	DoLogout ()
	{
	}

    public virtual void DoFqlRequest ( string query, Action < string, object > completionHandler )
    {
	}
}
