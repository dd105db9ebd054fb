/*
 * Holds one queued download: its URL, the extension added for the Resources lookup, the caller's
 * callbacks, and the retry and progress state that DownloadManager updates.
 */
using UnityEngine;
using System;

public class DownloadManagerItem
{
    // Collect all this to download
    public WWW wwwDownload;
    public string url;
    public string extension;
    public Action onComplete;
    public Action onFailed;
    public Action<float> onDownloadUpdate;
    public Action<Texture2D> onGetTexture;
    /// <summary>
    /// FailedItem raises it; past MAX_RETRIES the item fails.
    /// </summary>
    public int retryCount = 0;
    public float previousProgress = 0.0f;

    public DownloadManagerItem(string theURL, string theExtension, Action theOnComplete, Action theOnFailed, Action<float> theOnDownloadUpdate, Action<Texture2D> theOnGetTexture)
    {
        url = theURL;
        extension = theExtension;
        onComplete = theOnComplete;
        onFailed = theOnFailed;
        onDownloadUpdate = theOnDownloadUpdate;
        onGetTexture = theOnGetTexture;
    }
}
