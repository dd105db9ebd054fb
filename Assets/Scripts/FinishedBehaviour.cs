/*
 * Plays the end-of-level results screen and may follow it with an interstitial ad. Show first
 * decides whether an ad is due, then hides all three stars, writes the finishing time and the
 * labels, and queues only the stars flagged in newStars. One second later ProcessStar pops the
 * first queued star. Each star's scale tween calls TweenComplete, which pops the next star and
 * plays the star sound, so the stars appear one after another. When typead4 is 1 the ad is
 * scheduled at the same one-second mark. When typead4 is 0 it waits until the queue is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class FinishedBehaviour : MonoBehaviour
{
        public tk2dBaseSprite StarCompleted1, StarCompleted2, StarCompleted3;
        public tk2dTextMesh LabelTime, LabelLastStar, TextTime, TextTimeShadow;

    List<tk2dBaseSprite> ListStars = new List<tk2dBaseSprite>();
        public bool showFinishedLevelAd;

    public void Show( bool[] newStars )
    {
        CheckShowFinishedLevelAd();

        StarCompleted1.gameObject.SetActive( false );
        StarCompleted2.gameObject.SetActive( false );
        StarCompleted3.gameObject.SetActive( false );
        // Splits seconds into minutes and seconds, so a LastSetTime of 125 shows as "02:05".
        TextTime.text = string.Format( "{0:00}:{1:00}", SceneMain.Instance.TheBoard.LastSetTime / 60, SceneMain.Instance.TheBoard.LastSetTime % 60 );
       
        TextTime.Commit();
        TextTimeShadow.text = TextTime.text;
        TextTimeShadow.Commit();
        int starTime = SceneMain.Instance.TheBoard.StarTime;
        LabelTime.text = Globals.textManager.GetText( "no hint", string.Empty ) + "\n" + string.Format( "{0:00}:{1:00}", starTime / 60, starTime % 60 );
        LabelTime.maxChars = LabelTime.text.Length;        LabelTime.Commit();LabelLastStar.text = Globals.textManager.GetText( "no hint", string.Empty ) + "\n" + Globals.textManager.GetText( "shuffle", string.Empty );
        LabelLastStar.maxChars = LabelLastStar.text.Length;
        LabelLastStar.Commit();

        // Clearing first drops any stars still queued from an earlier Show, so they are not
        // replayed.
        ListStars.Clear();
        if ( newStars[0] ) ListStars.Add( StarCompleted1 );
        if ( newStars[1] ) ListStars.Add( StarCompleted2 );
        if ( newStars[2] ) ListStars.Add( StarCompleted3 );

        Invoke( "ProcessStar", 1f );
        if (OnlineOptions.typead4 == 1) {
            Invoke( "ShowAdIfAny", 1f );
        }
}

    public void ProcessStar()
    {
        // This branch also runs once after the last star's tween finishes, or at the first call
        // when no stars were earned.
        if ( ListStars.Count > 0 )
        {
            // The star starts transparent at 2.5 times its size, then shrinks to 1 with ExpoIn
            // easing while fading in to white over 0.5 seconds.
            ListStars[0].color = new Color( 1f, 1f, 1f, 0f );
            ListStars[0].transform.localScale = new Vector3( 2.5f, 2.5f, 2.5f );
            ListStars[0].gameObject.SetActive( true );
            Go.to( ListStars[0].transform, 0.5f, new GoTweenConfig()
                .scale( Vector3.one )
                .setEaseType( GoEaseType.ExpoIn )
                .onComplete( TweenComplete ) );
            Go.to( ListStars[0], 0.5f, new GoTweenConfig()
                .colorProp( "color", Color.white )
                .setEaseType( GoEaseType.Linear ) );

            // Removing after the tweens start lets the next call take the following star.
            ListStars.RemoveAt( 0 );
        }
        else if (OnlineOptions.typead4 == 0) {
            ShowAdIfAny();
        }
    }

    public void TweenComplete( AbstractGoTween at )
    {
        ProcessStar();
        SceneMain.Instance.PlaySoundClip( SceneMain.Instance.TheSoundCore.SoundGotStar, false );
    }

        public void CheckShowFinishedLevelAd() {
        showFinishedLevelAd = false;
        // The ad is due every numlevelsad4 completed boards, and only from the eighth onward. With
        // numlevelsad4 at 4, it shows at 8, 12 and 16 boards, but not at 4.
        if (OnlineOptions.showad4 == 1 && OnlineOptions.numlevelsad4 >= 3 && Globals.goalManager.NumCompletedBoards >= 8 && Globals.goalManager.NumCompletedBoards >= OnlineOptions.numlevelsad4 && Globals.goalManager.NumCompletedBoards % OnlineOptions.numlevelsad4 == 0) {
            showFinishedLevelAd = true;
        }
    }

        public void ShowAdIfAny() {
        if (showFinishedLevelAd) {
            // Clearing the flag means later calls to this method show nothing until
            // CheckShowFinishedLevelAd sets the flag again.
            showFinishedLevelAd = false;
            if (NorvitiaAdSystem.Instance != null) {
                NorvitiaAdSystem.Instance.ShowInterstitial();
            }
        }
    }
}
