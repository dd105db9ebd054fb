// Stand-in for 2D Toolkit's tk2dTextMesh and tk2dFontData.
using System;
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
}

public class tk2dTextMesh : MonoBehaviour
{
    const float CharWidth = 13f;
    const float LineHeight = 26f;

    public string text { get; set; } = "";
    public Color color { get; set; } = Color.white;
    public tk2dFontData font { get; set; }
    public int maxChars { get; set; }
    public TextAnchor anchor { get; set; }
    public int wordWrapWidth { get; set; }

    public string CommittedText { get; private set; } = "";

    public Color colorCommit
    {
        get { return color; }
        set
        {
            color = value;
            Commit();
        }
    }

    public void Commit()
    {
        CommittedText = text;
    }

    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        string[] lines = (str ?? "").Split('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            longest = Math.Max(longest, line.Length);
        }
        // This stub uses a fixed 13 by 26 per character, not font metrics: lines "ab" and "cde"
        // give 39 by 52.
        return new Bounds(Vector3.zero, new Vector3(longest * CharWidth, lines.Length * LineHeight, 0f));
    }
}
