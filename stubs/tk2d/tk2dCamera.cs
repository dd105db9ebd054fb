// Stand-in for 2D Toolkit's tk2dCamera and tk2dCameraResolutionOverride.
using UnityEngine;

/// <summary>
/// Instance finds a camera on first use, and Awake replaces it; ScreenExtents centres the camera's
/// pixel size, or the screen's, on its position.
/// </summary>
public class tk2dCamera : MonoBehaviour
{
    static tk2dCamera instance;

    public tk2dCameraResolutionOverride[] resolutionOverride = { new tk2dCameraResolutionOverride() };

    public static tk2dCamera Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (tk2dCamera)FindObjectOfType(typeof(tk2dCamera));
            }
            return instance;
        }
    }

    public Rect ScreenExtents
    {
        get
        {
            Camera camera = GetComponent<Camera>();
            float width = camera != null ? camera.pixelWidth : Screen.width;
            float height = camera != null ? camera.pixelHeight : Screen.height;
            Vector3 centre = transform.position;
            return new Rect(centre.x - width / 2f, centre.y - height / 2f, width, height);
        }
    }

    void Awake()
    {
        instance = this;
    }
}

public class tk2dCameraResolutionOverride
{
    public enum AutoScaleMode
    {
        FitHeight,
        ClosestMultipleOfTwo
    }

    public AutoScaleMode autoScaleMode;
}
