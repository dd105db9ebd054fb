/*
 * Bootstrap for the first scene. It picks the tk2d texture platform from screen size and GPU
 * limits, sets the resolution scale and shows a loading sprite. It creates the global managers
 * once, then loads the main scene asynchronously from Start. If init already ran, or the main
 * scene is already active, Awake sets dontStart and skips all of this.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoad : MonoBehaviour
{
    #region VARIABLES

    public Camera CameraGame;
    public tk2dCamera tk2dCameraGame;
    public Transform TransformAnchor;

    public GameObject PrefabSpriteLoad;

    public GameObject PrefabPlatformAmazon;
    public GameObject PrefabPlatformGooglePlay;
    public GameObject PrefabPlatformiOS;
    public GameObject PrefabPlatformMacAppStore;
    public GameObject PrefabPlatformWindowsUniversal;
    public GameObject PrefabPlatformWeb;
    public GameObject PrefabPlatformPc;

    private bool dontStart;

    #endregion

    #region UNITY

    private void Awake()
    {
        // Returning to this scene after init must not reload the main scene or rebuild globals.
        if (Globals.HasRunInit)
        {
            dontStart = true;
            return;
        }

        if (SceneManager.GetActiveScene().name == Globals.SCENE_MAIN)
        {
            dontStart = true;
            return;
        }

        Globals.sceneLoad = this;

        Screen.fullScreen = false;

        string tk2dPlatform = Globals.TK2DSYSTEM_2X;

        try
        {
            // For example, a 1080-pixel-high camera with a 4096 texture limit selects 4X; 720
            // pixels, or a 2048 limit, keeps 2X.
            if (CameraGame.pixelHeight >= 1080 && SystemInfo.maxTextureSize >= 4096)
            {
                tk2dPlatform = Globals.TK2DSYSTEM_4X;
                Globals.Is4x = true;
            }
        }
        catch (Exception)
        {

        }

        // Set before the loading sprite is instantiated below.
        tk2dSystem.CurrentPlatform = tk2dPlatform;

        Globals.SetGameResolutionScale(CameraGame, tk2dCameraGame);

        GameObject goSprite = Instantiate(PrefabSpriteLoad, Vector3.zero, Quaternion.identity) as GameObject;
        goSprite.transform.parent = TransformAnchor;
        goSprite.transform.localPosition = Vector3.zero;

        Init();
    }

    public void Init()
    {
        // Guard for external callers; Awake already returns early once HasRunInit is set.
        if (Globals.HasRunInit)
        {
            return;
        }

        Globals.HasRunInit = true;
        Globals.textManager = new TextManager();
        Globals.textManager.Refresh();
        Globals.ReplacePcBuildText();

        // Objects already present in the globals are kept rather than replaced.
        if (Globals.options == null)
        {
            Globals.options = new Options();
        }

        if (Globals.goalManager == null)
        {
            Globals.goalManager = new GoalManager();
        }

        if (Globals.platform == null)
        {
            Globals.platform = new NorvitiaPlatform();
        }
    }

    private void StartScene()
    {
        if (!dontStart)
        {
            SceneManager.LoadSceneAsync(Globals.SCENE_MAIN);
        }
    }

    private void Start()
    {
        StartScene();
    }

    #endregion
}
