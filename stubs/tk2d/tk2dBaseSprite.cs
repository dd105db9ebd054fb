// Stand-in for 2D Toolkit's tk2dBaseSprite, tk2dSprite and tk2dSlicedSprite.
using UnityEngine;

/// <summary>
/// Keeps color, scale, collection and sprite name; each CurrentSprite read builds a new definition
/// from the last two.
/// </summary>
public class tk2dBaseSprite : MonoBehaviour
{
    string spriteName;

    public Color color { get; set; } = Color.white;
    public Vector3 scale { get; set; } = Vector3.one;
    public tk2dSpriteCollectionData Collection { get; set; }

    public tk2dSpriteDefinition CurrentSprite
    {
        get { return new tk2dSpriteDefinition(Collection, spriteName); }
    }

    public void SetSprite(string spriteName)
    {
        this.spriteName = spriteName;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        Collection = newCollection;
        this.spriteName = spriteName;
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public Vector2 dimensions { get; set; }
}
