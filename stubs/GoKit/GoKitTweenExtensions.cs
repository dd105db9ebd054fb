// Stand-in for GoKit's Transform tween shortcuts.
using UnityEngine;

public static class GoKitTweenExtensions
{
    public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
    }
}
