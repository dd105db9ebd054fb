using UnityEngine;
using System.Collections;

public class FpsLabel : MonoBehaviour
{
    public tk2dTextMesh TextFps;
    //It calculates frames/second over each interval,
    //so the display does not keep changing wildly.
    //
    //It is also fairly accurate at very low FPS counts (<10).
    //We do this not by simply counting frames per interval, but
    //by accumulating FPS for each frame. This way we end up with
    //correct overall FPS even if the interval renders something like
    //5.5 frames.

    public float theFrameRate;

    private float    frequency = 0.5F;
    private int            nbDecimal = 1;

    public string sFPS = string.Empty;

    void Start()
    {
        StartCoroutine( FPS() );
    }

    float accum, realFps;
    int frames;

    void Update()
    {
        // Adds this frame's rate scaled by timeScale, so a paused game (timeScale 0) reports 0.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;
    }

    IEnumerator FPS()
    {
        for ( ;; )
        {
            // Calculate the FPS
            float fps = frames > 0 ? accum / frames : 0f;

            // An interval with no frames reports 0 instead of dividing by zero.
            theFrameRate = fps;
            // nbDecimal 1 gives format "f1", so 59.96 shows as "60.0"; the clamp keeps the format
            // between f0 and f10.
            sFPS = fps.ToString( "f" + Mathf.Clamp( nbDecimal, 0, 10 ) );

            //Reset accu and frame number.
            accum = 0.0F;
            frames = 0;

            //Wait until the next update
            yield return new WaitForSeconds( frequency );
        }
    }
}
