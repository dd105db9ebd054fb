// Stand-in for UnityEngine.TextAnchor (the game tells left, right and, by elimination, centred anchors apart).
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperRight,
        MiddleLeft,
        MiddleRight,
        LowerLeft,
        LowerRight
    }
}
