// Stand-in for UnityEngine.RuntimePlatform (the values the game compares against).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer,
        IPhonePlayer,
        Android
    }
}
