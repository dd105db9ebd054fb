// Stand-in for UnityEngine.Time: simulated time, 1/60 s per frame.
namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.Now;

        public static float deltaTime => Engine.FrameSeconds * timeScale;

        public static float timeScale { get; set; } = 1f;
    }
}
