/*
 * Shows queued popup messages one at a time by sliding a panel down from the top, holding it, then
 * sliding it back up. Show only appends to ListQueuedMessages; Update builds a TweenSequence for
 * the head item whenever none is running. OnCompleteTweenSequence removes that item and clears the
 * sequence so the next frame can start the next one. A message flagged to wait stays on screen
 * until another message is queued or the app is paused. CheckWaitNextMessage then ends the wait
 * after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupMessageBehaviour : NorvitiaMonoBehaviour
{
    #region VARIABLES

    /// <summary>
    /// Index 0 is always the message on screen, or the next one to show; items leave the list only
    /// in OnCompleteTweenSequence.
    /// </summary>
    public List<PopupMessageItem> ListQueuedMessages = new List<PopupMessageItem>();

    public tk2dTextMesh LabelMessage;
    public tk2dBaseSprite SpriteIcon;
    public Transform TransformIcon;
    public bool rotateIcon = false;
    public TweenSequence tweenSequence;

    /// <summary>
    /// Stops CheckWaitNextMessage from starting a new coroutine every frame while the same wait is
    /// active; cleared when the sequence completes.
    /// </summary>
    private bool didResetWaitNextMessage = false;

    #endregion

    #region UNITY

    private void OnApplicationPause(bool paused)
    {
        // Pausing also releases a waiting message, even when nothing else is queued.
        if (paused)
        {
            CheckWaitNextMessage();
        }
    }

    #endregion

    #region PUBLIC

    public void Show(string message, string spriteIcon, bool rotateIcon = false, bool waitUntilNextMessage = false, Goal goal = null)
    {
        SceneMain.Instance.TransformPanelPopupMessage.gameObject.SetActive(true);

        PopupMessageItem item = new PopupMessageItem(message, spriteIcon, rotateIcon, waitUntilNextMessage, goal);
        ListQueuedMessages.Add(item);
    }

    #endregion

    private IEnumerator ThreadCompleteTween()
    {
        // The half-second delay keeps the waiting message visible briefly before the sequence
        // continues past its WAIT item.
        yield return new WaitForSeconds(0.5f);

        tweenSequence.TweenComplete(null);
    }

    #region UPDATE

    void Update()
    {
        if (ListQueuedMessages.Count > 0)
        {

            // A null sequence means nothing is animating, so the head item can be set up and
            // played.
            if (tweenSequence == null)
            {
                PopupMessageItem item = ListQueuedMessages[0];
                LabelMessage.text = item.Message;
                // Sets maxChars to the message length so the whole string is drawn.
                LabelMessage.maxChars = LabelMessage.text.Length;
                LabelMessage.Commit();

                SpriteIcon.SetSprite(item.Icon);
                // Clears any spin left from the previous message.
                TransformIcon.localRotation = Quaternion.identity;

                this.rotateIcon = item.RotateIcon;

                Vector3 midScreenPos = new Vector3(0, 0, SceneMain.Instance.TransformPanelPopupMessage.localPosition.z);
                Vector3 topScreenPos = SceneMain.POSITION_TOP_SMALL_PANEL_HIDE;
                topScreenPos.z = SceneMain.Instance.TransformPanelPopupMessage.localPosition.z;

                trans.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);

                tweenSequence = new TweenSequence(SceneMain.Instance.TransformPanelPopupMessage, OnCompleteTweenSequence);
                tweenSequence.Add(1f, new GoTweenConfig().localPosition(new Vector3(0, 0, SceneMain.Instance.TransformPanelPopupMessage.localPosition.z), false).setEaseType(GoEaseType.SineOut));

                if (item.WaitUntilNextMessage)
                {
                    TweenItem tweenItem = new TweenItem(0, null);
                    tweenItem.tweenItemType = TweenItem.TWEENITEM_TYPE.WAIT;
                    tweenSequence.AddCustom(tweenItem);
                }
                else
                {
                    // Moves to the position it already holds after a 2.9 s delay, which works as a
                    // hold: 1 s in, 3 s on screen, 1 s out, 5 s in all.
                    tweenSequence.Add(0.1f, new GoTweenConfig().localPosition(midScreenPos, false).setDelay(2.9f));
                }

                tweenSequence.Add(1f, new GoTweenConfig().localPosition(topScreenPos, false).setEaseType(GoEaseType.SineOut));
                tweenSequence.Play();

                if (item.TheGoal != null)
                {
                    // Stars are granted when the message starts showing, not when it is dismissed.
                    SceneMain.Instance.TheStarsBehaviour.AddStars(item.TheGoal.StarReward);
                }
            }
            else
            {
                // A second queued message is what releases a waiting one.
                if (ListQueuedMessages.Count > 1)
                {
                    CheckWaitNextMessage();
                }
            }

            if (rotateIcon && TransformIcon != null)
            {
                // Turns the icon one full revolution per second, clockwise seen from the camera.
                TransformIcon.Rotate(-Vector3.forward * 360 * Time.deltaTime);
            }
        }
    }

    private void CheckWaitNextMessage()
    {
        if (!didResetWaitNextMessage)
        {
            if (tweenSequence != null)
            {
                if (tweenSequence.currentTweenItem != null)
                {
                    if (tweenSequence.currentTweenItem.tweenItemType == TweenItem.TWEENITEM_TYPE.WAIT)
                    {
                        didResetWaitNextMessage = true;

                        StartCoroutine(ThreadCompleteTween());
                    }
                }
            }
        }
    }

    void OnCompleteTweenSequence()
    {
        ListQueuedMessages.RemoveAt(0);
        tweenSequence = null;
        didResetWaitNextMessage = false;

        // With the queue empty, the panel is hidden and the score report runs once per drained
        // queue.
        if (ListQueuedMessages.Count == 0)
        {
            SceneMain.Instance.TransformPanelPopupMessage.gameObject.SetActive(false);

            KxGameSocial.Instance.ReportScore();
        }
    }

    #endregion
}

public class PopupMessageItem
{
    public string Message;
    public string Icon;
    public bool RotateIcon;
    public bool WaitUntilNextMessage;
    public Goal TheGoal;

    public PopupMessageItem(string theMessage, string theIcon, bool theRotateIcon, bool theWaitUntilNextMessage, Goal theGoal)
    {
        Message = theMessage;
        Icon = theIcon;
        RotateIcon = theRotateIcon;
        WaitUntilNextMessage = theWaitUntilNextMessage;
        TheGoal = theGoal;
    }
}
