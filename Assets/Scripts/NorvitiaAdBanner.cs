/*
 * Reads a promo description and skips any promo whose id is already stored as clicked in
 * PlayerPrefs. Otherwise it loads the promo image into MaterialBannerAd, either from a cache file
 * under persistentDataPath or by downloading it, and sets IsReady once the texture is assigned.
 * Clicking logs an analytics event, records the id as clicked (which clears IsReady) and opens the
 * promo link. The two coroutines share downloadingFile: one starts the request, and the other
 * polls it once a second, caches the bytes and applies the texture.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class NorvitiaAdBanner : MonoBehaviour 
{
    /// <summary>
    /// PlayerPrefs key that holds clicked promo ids as one string, each id preceded by '|', such as
    /// '|a|b'.
    /// </summary>
    public const string KEY_ALREADYCLICKED = "BannerAlreadyClicked";

    public Material MaterialBannerAd;

    [HideInInspector]
    public bool IsReady = false;
    private WWW downloadingFile = null;

    [HideInInspector]
    public string PromoId = string.Empty;

    private string openUrl = string.Empty;
    private string imageUrl = string.Empty;

    public void ButtonClickedAd() 
    {
        SceneMain.Instance.AnalyticsLogEvent("Banner Ad Clicked", PromoId.Trim());
        SetClicked();
        Application.OpenURL(openUrl);
    }

    public void SetClicked() 
    {
        string alreadyClicked = PlayerPrefs.GetString(KEY_ALREADYCLICKED);
        alreadyClicked += "|" + PromoId;

        PlayerPrefs.SetString(KEY_ALREADYCLICKED, alreadyClicked);

        IsReady = false;
    }

    public void ProcessTextFile(string text) 
    {
        // At least three lines are required: promo id, link and image URL. Any later line that
        // contains the language code replaces the image URL with the text after '=', and the last
        // matching line wins.
        string[] splitText = text.Split(new string[] { "\n" }, System.StringSplitOptions.None);

        if (splitText.GetUpperBound(0) >= 2) 
        {
            string alreadyClicked = PlayerPrefs.GetString(KEY_ALREADYCLICKED);

            PromoId = splitText[0].ToLower();

            // Appending '|' makes the test match whole ids only: stored '|ab' becomes '|ab|',
            // which contains '|ab|' but not '|a|'.
            if (!(alreadyClicked + "|").Contains("|" + PromoId + "|")) 
            {
                openUrl = splitText[1];
                imageUrl = splitText[2];

                if (splitText.GetUpperBound(0) >= 3 && !string.IsNullOrEmpty(Globals.options.Language)) 
                {
                    for (int i = 3; i < splitText.GetUpperBound(0) + 1; i++) 
                    {
                        if (splitText[i].ToLower().Contains(Globals.options.Language.ToLower())) 
                        {
                            imageUrl = splitText[i].Substring(splitText[i].IndexOf('=') + 1);
                        }
                    }
                }

                if (!string.IsNullOrEmpty(imageUrl)) 
                {
                    string cachedPath = GetCachedPath(imageUrl);

                    // A cached file named from the URL is used if it exists; otherwise the image
                    // is downloaded and then cached.
                    if (File.Exists(cachedPath)) 
                    {
                        byte[] bytes = File.ReadAllBytes(cachedPath);
                        Texture2D texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
                        texture.LoadImage(bytes);

                        ProcessImageFile(texture);
                    } 
                    else 
                    {
                        StartCoroutine(DownloadFile(imageUrl));
                        StartCoroutine(WaitForDownloadImage());
                    }
                }
            }
        }
    }

    private void ProcessImageFile(Texture2D image) 
    {
        if (MaterialBannerAd != null) 
        {
            MaterialBannerAd.mainTexture = image;

            IsReady = true;
        }
    }

    private IEnumerator DownloadFile(string file) 
    {
        downloadingFile = new WWW(Globals.GetHttpsUrl(file));
        yield return downloadingFile;
    }

    private IEnumerator WaitForDownloadImage() 
    {
        bool finished = false;
        // Polls once a second until the request is done. Texture and bytes are read only when no
        // error is reported. The file is written before the texture is applied, and a failed write
        // is ignored, so the texture is still used.
        while (!finished) 
        {
            if (downloadingFile != null) 
            {
                yield return new WaitForSeconds(1);

                if (downloadingFile != null && downloadingFile.isDone) 
                {
                    string theError = downloadingFile.error;

                    Texture2D theTexture = string.IsNullOrEmpty(theError) ? downloadingFile.textureNonReadable : null;
                    byte[] theBytes = string.IsNullOrEmpty(theError) ? downloadingFile.bytes : null;


                    finished = true;
                    downloadingFile.Dispose();
                    downloadingFile = null;

                    if (theError == null && theTexture != null) 
                    {
                        string cachedPath = GetCachedPath(imageUrl);

                        Directory.CreateDirectory(Path.GetDirectoryName(cachedPath));

                        try 
                        {
                            File.WriteAllBytes(cachedPath, theBytes);
                        }
                        catch (System.Exception) { }

                        theBytes = null;
                        ProcessImageFile(theTexture);
                    }
                }
            }
        }
    }

    private string GetCachedPath(string URL) 
    {
        // Cached images sit directly under persistentDataPath, named by Globals.ExtractWwwFilename
        // of the URL.
        return Application.persistentDataPath + "/" + Globals.ExtractWwwFilename(URL);
    }
}
