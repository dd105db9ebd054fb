/*
 * Queues image downloads by URL and works through them in three slots, each advanced once per
 * frame from Update. A taken item is served from the disk cache through AssetBundleManager, else
 * from a TextAsset in Resources, else from the network. Finished downloads are written to the
 * cache and passed to the item's callbacks. Errors and undersized textures requeue the item until
 * MAX_RETRIES is passed, then onFailed runs. The static helpers map URLs to cache paths and delete
 * cached files for other code.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class DownloadManager : MonoBehaviour
{
    /// <summary>
    /// Each slot holds the item being fetched, or null when free.
    /// </summary>
    private DownloadManagerItem thread1;
    private DownloadManagerItem thread2;
    private DownloadManagerItem thread3;

    /// <summary>
    /// Pending items; a free slot takes the one at the front.
    /// </summary>
    public List<DownloadManagerItem> listDownloads = new List<DownloadManagerItem>();

    /// <summary>
    /// Counts completions made while 20 or more items wait; at CLEAN_MEMORY it forces an unload and
    /// a GC.
    /// </summary>
    private int cleanMemoryCounter;

    public const int MAX_RETRIES = 3;
    /// <summary>
    /// CheckTexture also uses it as the minimum width and height in pixels.
    /// </summary>
    public const int CLEAN_MEMORY = 100;

    /// <summary>
    /// Empty URLs and URLs already active or queued are ignored, so only the first request's
    /// callbacks are kept for a URL.
    /// </summary>
    public void DownloadItem(string URL, string extension, Action onComplete, Action onFailed, Action<float> onDownloadUpdate, Action<Texture2D> onGetTexture)
    {
        if (string.IsNullOrEmpty(URL))
        {
            return;
        }
        
        if (FindDownloadManagerItem(URL) == null)
        {
            listDownloads.Add(new DownloadManagerItem(URL, extension, onComplete, onFailed, onDownloadUpdate, onGetTexture));
        }
    }

    private void Awake()
    {
        // Kept across scene loads so queued downloads go on.
        DontDestroyOnLoad(gameObject);
    }

    public virtual void Update()
    {
        // Does nothing while every slot and the queue are empty.
        if (listDownloads.Count > 0 || thread1 != null || thread2 != null || thread3 != null)
        {
            UpdateItem(ref thread1);
            UpdateItem(ref thread2);
            UpdateItem(ref thread3);
        }
    }

    /// <summary>
    /// Moves one slot a step. An empty slot takes the next item. A URL no longer loaded in
    /// AssetBundleManager is dropped without callbacks. An error goes to FailedItem. A finished
    /// download is checked, cached and delivered. Otherwise progress is reported. The ref parameter
    /// lets it free the caller's slot field.
    /// </summary>
    private void UpdateItem(ref DownloadManagerItem currentItem)
    {
        try
        {
            if (currentItem == null || currentItem.wwwDownload == null)
            {
                if (listDownloads.Count > 0)
                {
                    currentItem = listDownloads[0];
                    listDownloads.Remove(currentItem);
                    if (currentItem != null)
                    {
                        string path = GetCachedPath(currentItem.url);

                        if (IsCached(path))
                        {
                            currentItem.wwwDownload = AssetBundleManager.GetAssetBundle(currentItem.url, false, false, true);
                        }
                        else
                        {
                            Texture2D t = null;

                            // The Resources path is the lowercased URL without the asset-bundle
                            // base and image extension, with the item's extension string appended
                            // as given.
                            TextAsset tex = (TextAsset)Resources.Load(GetResourcePath(currentItem.url) + currentItem.extension, typeof(TextAsset));

                            if (tex != null)
                            {
                                // LoadImage replaces the 1×1 size with the image's own.
                                t = new Texture2D(1, 1, TextureFormat.RGB24, false);
                                t.LoadImage(tex.bytes);
                                tex = null;
                            }

                            if (t != null)
                            {
                                if (currentItem.onGetTexture != null)
                                {
                                    currentItem.onGetTexture(t);
                                }
                                if (currentItem.onComplete != null)
                                {
                                    currentItem.onComplete();
                                }
                                // A bundled image completes without any network request and frees
                                // the slot in the same frame.
                                currentItem = null;
                            }
                            else
                            {
                                currentItem.wwwDownload = AssetBundleManager.GetAssetBundle(currentItem.url, true, false, false);
                            }
                        }
                    }
                    else
                    {
                        currentItem = null;
                    }
                }
            }
            else if (!AssetBundleManager.IsAlreadyLoaded(currentItem.url))
            {
                currentItem.wwwDownload = null;
                currentItem = null;
            }
            else if (!string.IsNullOrEmpty(currentItem.wwwDownload.error))
            {
                FailedItem(ref currentItem);
            }
            else if (currentItem.wwwDownload.isDone)
            {
                if (currentItem.onDownloadUpdate != null)
                {
                    currentItem.onDownloadUpdate(1f);
                }

                Texture2D texture = currentItem.wwwDownload.textureNonReadable;

                // A texture under 100 pixels on either side counts as a failure and is retried.
                if (!CheckTexture(texture, ref currentItem))
                {
                    FailedItem(ref currentItem);
                }
                else
                {
                    string path = GetCachedPath(currentItem.url);
                    // A failed cache write is ignored; the texture is still delivered.
                    if (!IsCached(path))
                    {
                        try
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            File.WriteAllBytes(path, currentItem.wwwDownload.bytes);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (currentItem.onGetTexture != null)
                    {
                        currentItem.onGetTexture(texture);
                    }
                    texture = null;

                    // The bundle is unloaded only after onGetTexture has the texture, and
                    // onComplete runs after that.
                    AssetBundleManager.UnloadAssetBundle(currentItem.url);
                    currentItem.wwwDownload = null;
                    if (currentItem.onComplete != null)
                    {
                        currentItem.onComplete();
                    }
                    currentItem = null;

                    if (listDownloads.Count >= 20)
                    {
                        cleanMemoryCounter++;
                    }
                    
                    // Low-memory devices clean up after every completion; others wait for the
                    // counter.
                    if (Globals.IsLowMemoryDevice() || cleanMemoryCounter >= CLEAN_MEMORY)
                    {
                        Resources.UnloadUnusedAssets();
                        GC.Collect();
                        cleanMemoryCounter = 0;
                    }
                }
            }
            else
            {
                if (currentItem.onDownloadUpdate != null)
                {
                    // Progress is reported only when it changes, not every frame.
                    if (currentItem.wwwDownload.progress != currentItem.previousProgress)
                    {
                        currentItem.previousProgress = currentItem.wwwDownload.progress;
                        currentItem.onDownloadUpdate(currentItem.previousProgress);
                    }
                }
            }
        }
        catch (Exception)
        {
            // Any exception frees the slot without a retry or onFailed.
            if (currentItem != null)
            {
                currentItem.wwwDownload = null;
                currentItem = null;
            }
        }
    }

    /// <summary>
    /// Counts a failure: retryCount values 1 to 3 send the item to the back of the queue, and on
    /// the fourth failure (4 &gt; MAX_RETRIES) onFailed runs, so each URL gets four attempts.
    /// </summary>
    private void FailedItem(ref DownloadManagerItem currentItem)
    {
        AssetBundleManager.UnloadAssetBundle(currentItem.url);
        currentItem.wwwDownload = null;

        currentItem.retryCount++;

        if (currentItem.retryCount > MAX_RETRIES)
        {
            if (currentItem.onFailed != null)
            {
                currentItem.onFailed();
            }
            currentItem = null;
        }
        else
        {
            listDownloads.Add(currentItem);
            if (currentItem.wwwDownload != null)
            {
                currentItem.wwwDownload.Dispose();
            }
            currentItem.wwwDownload = null;
            currentItem = null;
        }

        if (Globals.IsLowMemoryDevice())
        {
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
    }

    /// <summary>
    /// Rejects a missing texture, a missing item, or a side under CLEAN_MEMORY pixels; a 64×256
    /// image fails.
    /// </summary>
    private bool CheckTexture(Texture2D t, ref DownloadManagerItem currentItem)
    {
        if (t == null)
        {
            return false;
        }

        if (currentItem == null)
        {
            return false;
        }

        if (t.width < CLEAN_MEMORY || t.height < CLEAN_MEMORY)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Removes the asset-bundle base URL and turns .jpg, .jpeg and .png into .bin. E.g. base +
    /// "tilesets/x.png" becomes persistentDataPath + "/tilesets/x.bin". The replacements are
    /// case-sensitive.
    /// </summary>
    public static string GetCachedPath(string URL)
    {
        return Application.persistentDataPath + "/" + URL.Replace(Globals.GetAssetBundleUrlConst(), string.Empty).Replace(".jpg", ".bin").Replace(".jpeg", ".bin").Replace(".png", ".bin");
    }

    /// <summary>
    /// Returns false for an empty path and on any file-system exception.
    /// </summary>
    public static bool IsCached(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }

        try
        {
            return File.Exists(path);
        }
        catch (Exception)
        {
        }

        return false;
    }

    /// <summary>
    /// A missing file or a failed delete is silently ignored.
    /// </summary>
    public static void DeleteCachedFile(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Deletes the folder and everything in it; errors are ignored.
    /// </summary>
    public static void DeleteCachedFolder(string path)
    {
        try
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Unlike GetCachedPath, it lowercases first and drops the image extension entirely.
    /// </summary>
    private string GetResourcePath(string URL)
    {
        return URL.ToLower().Replace(Globals.GetAssetBundleUrlConst(), string.Empty).Replace(".jpg", string.Empty).Replace(".jpeg", string.Empty).Replace(".png", string.Empty);
    }

    /// <summary>
    /// Checks the three slots first, then the queue, by exact string match.
    /// </summary>
    private DownloadManagerItem FindDownloadManagerItem(string URL)
    {
        if (thread1 != null && thread1.url == URL)
        {
            return thread1;
        }
        if (thread2 != null && thread2.url == URL)
        {
            return thread2;
        }
        if (thread3 != null && thread3.url == URL)
        {
            return thread3;
        }

        for (int i=0;i<listDownloads.Count;i++)
        {
            var item = listDownloads[i];
            if (item != null && item.url == URL)
            {
                return item;
            }
        }

        return null;
    }
}
