/*
 * Android implementation of the Facebook hooks using the Prime31 FacebookCombo and Facebook APIs,
 * together with FacebookManager event handlers. Handlers are subscribed in OnEnable and removed in
 * OnDisable. An opened session only starts the data fetch when the user asked for a login and the
 * main scene is loaded, and two failed logins in a row clear the stored device id.
 */
using UnityEngine;
using Prime31;
using System;

using Norvitia;
using Norvitia.DragonCommon;

public class FacebookBehaviourAndroid : FacebookBehaviour
{
	/// <summary>
	/// Counts login failures in a row. It is reset when a session opens.
	/// </summary>
	private int loginFailedCount;
	
	public override bool DoIsSessionValid ()
	{
		return FacebookCombo.isSessionValid ();
	}
	
	public override string DoGetAccessToken ()
	{
		return FacebookCombo.getAccessToken ();
	}
	
	public override void DoInit ()
	{
		FacebookCombo.init ();
	}
	
	public override void DoLogin ()
	{
		FacebookCombo.login ();
	}

	public override void DoLogout ()
	{
		FacebookCombo.logout ();
	}
	
    public override void DoFqlRequest ( string query, Action < string, object > completionHandler )
    {
        // Without a valid session the request is dropped and completionHandler is never called.
        if ( !DoIsSessionValid () )
		{
            return;
		}

		Facebook.instance.graphRequest ( query, HTTPVerb.GET, completionHandler );
    }

    void	OnEnable ()
    {
        try
        {
            // listen to the Facebook events
            FacebookManager.sessionOpenedEvent              += sessionOpenedEvent;
            FacebookManager.loginFailedEvent                += loginFailedEvent;
            FacebookManager.graphRequestCompletedEvent      += graphRequestCompletedEvent;
            FacebookManager.graphRequestFailedEvent         += facebookCustomRequestFailed;
            FacebookManager.facebookComposerCompletedEvent  += facebookComposerCompletedEvent;
        }
        catch ( Exception )
        {
        }
	}

	
    void	OnDisable ()
    {
        try
        {
            // remember to remove the handlers when this script is disabled!
            FacebookManager.sessionOpenedEvent              -= sessionOpenedEvent;
            FacebookManager.loginFailedEvent                -= loginFailedEvent;
            FacebookManager.graphRequestCompletedEvent      -= graphRequestCompletedEvent;
            FacebookManager.graphRequestFailedEvent         -= facebookCustomRequestFailed;
            FacebookManager.facebookComposerCompletedEvent  -= facebookComposerCompletedEvent;
        }
        catch ( Exception )
        {
        }
    }

	
    void	sessionOpenedEvent ()
    {
        Debug.Log ( "Successfully logged in to Facebook" );
		loginFailedCount = 0;

        // Only a login started through Startup moves on to fetching. The flag is consumed here, so
        // the next session open does not fetch again.
        if ( userRequestedLogin )
        {
			userRequestedLogin = false;
			
	        if ( ( Application.loadedLevelName == "SceneMain" ) && ( SceneMain.Instance != null ) )
    	    {
				FacebookBehaviour.Instance.EventLoginSuccessfull ();
			}
		}
    }

	
    void	loginFailedEvent ( P31Error error )
    {
        Debug.Log ( "Facebook login failed: " + error );

		loginFailedCount++;
		// The first failure is only logged. The second one in a row clears the device's server id
		// and reports a LOGIN error.
		if ( loginFailedCount >= 2 )
		{
			FacebookBehaviour.Instance.ClearFacebookOnDevice ();
			
			FacebookBehaviour.Instance.EventFacebookError( FACEBOOK_ERROR_TYPE.LOGIN, error.ToString() );
		}
    }

	
    void	graphRequestCompletedEvent ( object obj )
    {
        Debug.Log ( "graphRequestCompletedEvent" );
        Prime31.Utils.logObject ( obj );
    }

	
    void	facebookCustomRequestFailed ( P31Error error )
    {
        Debug.Log ( "facebookCustomRequestFailed failed: " + error.ToString () );
    }

	
    void	facebookComposerCompletedEvent ( bool didSucceed )
    {
        Debug.Log ( "facebookComposerCompletedEvent did succeed: " + didSucceed );
    }
}
