/*
 * Sends one request at a time to the game server. Each Request method sets reqType, fills a
 * DragonCommon message and serializes it. SendRequest then encodes the payload, the scene code
 * name and the player ids into a POST form. The form is sent either at once or after a one-second
 * coroutine wait. WaitForResponse then polls the shared www field until it can call the handler
 * once with the decoded reply, an error, or TimeoutError. Because www and reqType are single
 * fields, a caller should wait for the handler before starting another request. The static members
 * separately probe whether the server site can be reached at all.
 */
using System;
using System.Collections;
using Norvitia;
using UnityEngine;

/* This class sends requests to the server with a web form POST and waits for the
 * response or a timeout, then passes the result to the response handler. */
public class DragonConnection
{
    /// <summary>
    /// Passed to the handler with the error flag set to true when 20 seconds pass without the
    /// request finishing.
    /// </summary>
    public const string TimeoutError = "TIMEOUT";

    private const string RequestSite = "https://game-server.example";
    private const string RequestURL = "https://game-server.example/Mahjong/Get";

    /// <summary>
    /// The bool is true when the string is an error (the WWW error text or TimeoutError). It is
    /// false when the string is the decoded reply.
    /// </summary>
    private Action<string, bool> responseHandler = null;

    /// <summary>
    /// Set by each Request method before SendRequest, because SendRequest writes it into the form
    /// as an integer code.
    /// </summary>
    public DragonCommon.RequestType reqType { get; private set; }
    /// <summary>
    /// Marks the start of the 20-second timeout. It is set when the WWW is created, so the
    /// one-second delay of a delayed send does not count against the timeout.
    /// </summary>
    public DateTime timeLastRequestSent { get; private set; }
    private WWW www = null;

    public DragonConnection(Action<string, bool> theResultHandler)
    {
        this.responseHandler = theResultHandler;
        this.reqType = DragonCommon.RequestType.None;
    }

    /* This methods send requests to the server for the appropriate action */
    public void RequestRegisterNewUser(string uid, bool delayed = false)
    {
        reqType = DragonCommon.RequestType.RegisterNewUser;
        DragonCommon.Up_RegisterNewUser data = new DragonCommon.Up_RegisterNewUser();
        data.uid = uid;
        data.score = Globals.TheOptions.StarsCount;
        SendRequest(kSerializable.Serialize(data), delayed);
    }

    public void RequestGetIds(DragonCommon.Up_GetIds[] ids, bool delayed = false)
    {
        reqType = DragonCommon.RequestType.GetIds;
        SendRequest(kSerializable.Serialize(ids), delayed);
    }

    public void RequestGetScore(string ids, bool delayed = false)
    {
        reqType = DragonCommon.RequestType.GetScore;
        DragonCommon.Up_GetScore data = new DragonCommon.Up_GetScore();
        data.id = ids;
        SendRequest(kSerializable.Serialize(data), delayed);
    }

    public void RequestUploadScore(bool delayed = false)
    {
        // The ReqType code sent is 5 (UploadScore2), which has to match the message class
        // serialized below.
        reqType = DragonCommon.RequestType.UploadScore2;
        DragonCommon.Up_UploadScore2 data = new DragonCommon.Up_UploadScore2();
        data.id = Globals.TheOptions.CurrentPlayerDID;
        data.score = Globals.TheOptions.StarsCount;
        // A value of -1 means the friend list has not been loaded, which keeps it apart from a
        // real count of 0.
        data.friends = FacebookBehaviour.Instance.friends == null ? -1 : FacebookBehaviour.Instance.friends.Length;
        SendRequest(kSerializable.Serialize(data), delayed);
    }

    // Prepares and sends the request.
    private void SendRequest(string dataString, bool delayed = false)
    {
        WWWForm form = new WWWForm();
        // Encrypt shifts each character by the given key and then Base64-encodes the result. An
        // empty payload, as Serialize returns for a null message, encodes to an empty string.
        dataString = kEncryption.Encrypt(dataString, (char)80); // P
        // A request whose payload is empty is dropped without calling the handler.
        if (dataString == string.Empty)
            return;

        // The request type is sent as its enum number, so GetScore goes out as 2.
        form.AddField(DragonCommon.KeyNameReqType, (int)reqType);
        form.AddField(DragonCommon.KeyNameReqData, dataString);
        // Each form field is encoded with its own key, and the server has to decode each field
        // with the matching key.
        form.AddField(DragonCommon.KeyNameGid, kEncryption.Encrypt(SceneMain.Instance.SceneCode.name, (char)119)); // w
        form.AddField(DragonCommon.KeyNameId, kEncryption.Encrypt(Globals.TheOptions.CurrentPlayerDID.ToString(), (char)90)); // Z
        form.AddField(DragonCommon.KeyNameDid2, kEncryption.Encrypt(Globals.TheOptions.CurrentPlayerDID2.ToString(), (char)105)); // i

        // Both branches create the WWW and then run WaitForResponse. The delayed branch first
        // waits one second inside a coroutine.
        if (!delayed)
        {
            www = new WWW(RequestURL, form);
            this.timeLastRequestSent = DateTime.Now;
            SceneMain.Instance.StartCoroutine(WaitForResponse());
        }
        else
            SceneMain.Instance.StartCoroutine(DelayedSend(form));
    }

    private IEnumerator DelayedSend(WWWForm form)
    {
        yield return new WaitForSeconds(1);
        www = new WWW(RequestURL, form);
        this.timeLastRequestSent = DateTime.Now;
        SceneMain.Instance.StartCoroutine(WaitForResponse());
    }

    private IEnumerator WaitForResponse()
    {
        // This limit is measured from timeLastRequestSent and is checked once per polling step.
        TimeSpan timeout = new TimeSpan(0, 0, 20);
        while (true)
        {
            if (www != null && www.isDone)
            {
                // Error text goes to the handler as it is. A successful body is decoded with key
                // 116, and if the body is not valid Base64, Decrypt throws inside this coroutine.
                if (www.error != null)
                    responseHandler(www.error, true);
                else
                    responseHandler(kEncryption.Decrypt(www.text, (char)116), false);

                // www is disposed and cleared before leaving the loop, so the next request starts
                // with no leftover state.
                www.Dispose();
                www = null;
                break;
            }
            else if (DateTime.Now - timeLastRequestSent > timeout)
            {
                if (www != null)
                    www.Dispose();
                www = null;
                responseHandler(TimeoutError, true);
                break;
            }

            // The loop polls every 0.15 seconds, so a timeout is noticed within about one step
            // after the 20 seconds pass.
            yield return new WaitForSeconds(0.15f);
        }

        yield break;
    }

    /// <summary>
    /// The static state is shared by all instances, so only one connection probe can run at a time.
    /// </summary>
    static WWW wwwTestConnection = null;
    static Action InternetAvailableMethod;
    static Action<bool> InternetUnavailableMethod;
    
    // Check to see if we can get to the webserver at all (e.g. no internet)
    // Useful to run at the start of the game, to check that we're online
    public static bool CheckServerConnection(Action InternetAvailable, Action<bool> InternetUnavailable)
    {
        // Returns false only when a probe is already running. In that case the new callbacks are
        // not stored and will not be called. InternetUnavailable receives true when the device
        // reports no network at all, and false when the server could not be reached or did not
        // answer in time.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            InternetUnavailable(true);
            return true;
        }

        if (wwwTestConnection != null)
            return false;

        InternetAvailableMethod = InternetAvailable;
        InternetUnavailableMethod = InternetUnavailable;
        
        // The probe is a plain GET to the site root, with no form, and any completed reply without
        // an error counts as reachable.
        wwwTestConnection = new WWW(RequestSite);
        SceneMain.Instance.StartCoroutine(TestConnectionWaitForResponse());

        return true;
    }

    private static IEnumerator TestConnectionWaitForResponse()
    {
        // The probe gives up after 5 seconds and reports the server as unavailable.
        TimeSpan timeout = new TimeSpan(0, 0, 5);
        DateTime timeStart = DateTime.Now;
        float counter = 0;
        while (true)
        {
            if (wwwTestConnection != null && wwwTestConnection.isDone)
            {
                if (wwwTestConnection.error != null)
                    InternetUnavailableMethod(false);
                else
                    InternetAvailableMethod();

                wwwTestConnection.Dispose();
                wwwTestConnection = null;
                break;
            }
            else if (DateTime.Now - timeStart > timeout)
            {
                if (wwwTestConnection != null)
                    wwwTestConnection.Dispose();
                wwwTestConnection = null;
                InternetUnavailableMethod(false);
                break;
            }

            // The wait grows in steps: counter goes 1, 2, ... 8, so the waits are 0.01, 0.02 ...
            // 0.08 seconds and then stay at 0.08.
            if (counter < 8)
                counter++;

            yield return new WaitForSeconds(0.01f * counter);
        }

        yield break;
    }
}
