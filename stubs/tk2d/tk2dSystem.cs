// Stand-in for 2D Toolkit's tk2dSystem, tk2dUIManager and tk2dUITime.
using UnityEngine;

public static class tk2dSystem
{
    public static string CurrentPlatform { get; set; }
}

public static class tk2dUIManager
{
    public static void KxCheckForModification()
    {
    }
}

public static class tk2dUITime
{
    public static float deltaTime
    {
        get { return Time.deltaTime; }
    }
}
