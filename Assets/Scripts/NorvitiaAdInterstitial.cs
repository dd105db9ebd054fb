/*
 * Loads a full-screen promo the same way as the banner, but the text also carries a message, and
 * the ad shows itself. Once the texture is assigned, Show runs, but only if no more than TIME_MAX
 * seconds have passed since ProcessTextFile began loading. Show fades in a half-transparent black
 * background, scales the window up from zero and moves the panel on screen. The Yes, No and Maybe
 * Later handlers hide it again. Yes and No both record the promo id as clicked, and also mark a
 * matching banner; only Yes logs analytics and opens the link.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class NorvitiaAdInterstitial : MonoBehaviour
{
    public const string KEY_ALREADYCLICKED = "InterstitialAlreadyClicked";
    /// <summary>
    /// Seconds allowed between the start of loading and the image arriving for Show to display it.
    /// A later image is still marked ready but is not shown.
    /// </summary>
    public const int TIME_MAX = 3;

    public Material MaterialInterstitialAd;
    public tk2dSlicedSprite SpriteBlackBackground;
    public Transform TransformWindow;
    public tk2dTextMesh LabelMessage;

    [HideInInspector]
    public bool IsReady = false;

    [HideInInspector]
    public bool IsActive = false;

    private WWW downloadingFile = null;

    private float timeStarted;

    private string openUrl = string.Empty;
    private string imageUrl = string.Empty;
    private string messageText = string.Empty;
    private string promoId = string.Empty;

    public void Show() 
    {
        // Slow loads are dropped. If loading started at 10 s and the image is ready at 14 s, it is
        // not shown because 4 > 3.
        if (Time.time - timeStarted > TIME_MAX) 
        {
            return;
        }

        IsActive = true;

        // A message of "none", in any letter case, means no text.
        if (messageText.ToLower() == "none") 
        {
            messageText = string.Empty;
        }

        LabelMessage.text = messageText;
        LabelMessage.maxChars = LabelMessage.text.Length;
        LabelMessage.Commit();

        float yPos = 0;
        // The window sits at y 25 instead of 0 while the banner ad is showing.
        if (NorvitiaAdSystem.Instance != null && NorvitiaAdSystem.Instance.isShowingBannerAd) 
        {
            yPos = 25;
        }

        TransformWindow.SetY(yPos);

        FadeInBlack();

        // Starts at zero scale and grows to full size over 0.3 s.
        TransformWindow.localScale = Vector3.zero;

        TransformWindow.scaleTo(0.3f, Vector3.one, false);

        // Moves the panel to the origin and activates it. Hide reverses both and parks it at
        // POSITION_COMPLETELY_HIDDEN.
        SceneMain.Instance.TransformPanelNorvitiaAdInterstitial.SetWithCurrentZ(Vector3.zero);
        SceneMain.Instance.TransformPanelNorvitiaAdInterstitial.gameObject.SetActive(true);
    }

    private void Hide() 
    {
        SceneMain.Instance.TransformPanelNorvitiaAdInterstitial.gameObject.SetActive(false);
        SceneMain.Instance.TransformPanelNorvitiaAdInterstitial.SetWithCurrentZ(SceneMain.POSITION_COMPLETELY_HIDDEN);
        IsActive = false;
    }

    public void FadeInBlack() 
    {
        SpriteBlackBackground.color = new Color(0f, 0f, 0f, 0f);
        SpriteBlackBackground.gameObject.SetActive(true);

        // Tweens the overlay alpha from 0 to 0.5 over 0.3 s.
        Go.to(SpriteBlackBackground, 0.3f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0.5f)));
    }

    public void FadeOutBlack() 
    {
        // Fades back to transparent. The sprite is deactivated only once the tween completes.
        Go.to(SpriteBlackBackground, 0.3f, new GoTweenConfig()
            .colorProp("color", new Color(0f, 0f, 0f, 0f))
            .onComplete(TweenFadeOutBlackCompleted));
    }

    public void TweenFadeOutBlackCompleted(AbstractGoTween tween)
    {
        SpriteBlackBackground.gameObject.SetActive(false);
    }

    private void ButtonYes()
    {
        Hide();
        SceneMain.Instance.AnalyticsLogEvent("Interstitial Ad Clicked", promoId.Trim());
        SetAsClicked();
        Application.OpenURL(openUrl);
    }

    private void ButtonNo()
    {
        Hide();

        SetAsClicked();
    }

    private void ButtonMaybeLater()
    {
        Hide();
    }

    private void SetAsClicked() 
    {
        string alreadyClicked = PlayerPrefs.GetString(KEY_ALREADYCLICKED);
        alreadyClicked += "|" + promoId;

        PlayerPrefs.SetString(KEY_ALREADYCLICKED, alreadyClicked);

        // If the banner is ready with the same promo, it is marked clicked too, which also clears
        // its IsReady.
        if (SceneMain.Instance.TheNorvitiaAdBanner.IsReady && SceneMain.Instance.TheNorvitiaAdBanner.PromoId == promoId) 
        {
            SceneMain.Instance.TheNorvitiaAdBanner.SetClicked();
        }
    }

    public void ProcessTextFile(string text) 
    {
        string[] splitText = text.Split(new string[] {"\n"}, System.StringSplitOptions.None);

        // At least four lines are required: id, link, image URL and message. Optional overrides
        // follow in pairs. The first line of a pair contains the language code and has the image
        // URL after '='. The second is that language's message, where the two characters backslash
        // and n become a line break.
        if (splitText.GetUpperBound(0) >= 3) 
        {
            string alreadyClicked = PlayerPrefs.GetString(KEY_ALREADYCLICKED);
            promoId = splitText[0].ToLower();

            if (!(alreadyClicked + "|").Contains("|" + promoId + "|")) 
            {
                openUrl = splitText[1];
                imageUrl = splitText[2];
                messageText = splitText[3];

                if (splitText.GetUpperBound(0) >= 4 && !string.IsNullOrEmpty(Globals.options.Language)) 
                {
                    for (int i = 4; i < splitText.GetUpperBound(0) + 1; i+=2) 
                    {
                        if (i < splitText.GetUpperBound(0) && splitText[i].ToLower().Contains(Globals.options.Language.ToLower())) 
                        {
                            imageUrl = splitText[i].Substring(splitText[i].IndexOf('=') + 1);
                            messageText = splitText[i + 1].Replace("\\n", "\n");
                        }
                    }
                }

                if (!string.IsNullOrEmpty(imageUrl)) 
                {
                    // Timing starts here, before the cache read or download, so download time
                    // counts toward TIME_MAX.
                    timeStarted = Time.time;

                    string cachedPath = GetCachedPath(imageUrl);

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
        if (MaterialInterstitialAd != null) 
        {
            MaterialInterstitialAd.mainTexture = image;

            IsReady = true;

            // Show runs as soon as the texture is set and returns early once TIME_MAX has passed.
            Show();
        }
    }

    private IEnumerator DownloadFile(string file) 
    {
        downloadingFile = new WWW(Globals.GetHttpsUrl(file));
        yield return downloadingFile;
    }

    private IEnumerator WaitForDownloadImage() 
    {
        // Same polling as the banner: checks once a second, caches the bytes, then applies the
        // texture, which here also tries to show the ad.
        bool finished = false;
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
        return Application.persistentDataPath + "/" + Globals.ExtractWwwFilename(URL);
    }
}
