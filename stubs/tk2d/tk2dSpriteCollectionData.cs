// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public Material[] materialInsts = { new Material() };

    public tk2dSpriteCollectionData inst
    {
        get { return this; }
    }
}

public class tk2dSpriteDefinition
{
    public string name;
    readonly tk2dSpriteCollectionData collection;

    internal tk2dSpriteDefinition(tk2dSpriteCollectionData collection, string name)
    {
        this.collection = collection;
        this.name = name;
    }

    /// <summary>
    /// Here every sprite takes the size of the first material's texture, else 1, unlike 2D Toolkit,
    /// which uses each sprite's own bounds.
    /// </summary>
    public Bounds GetBounds()
    {
        Texture texture = null;
        if (collection != null && collection.materialInsts != null && collection.materialInsts.Length > 0 && collection.materialInsts[0] != null)
        {
            texture = collection.materialInsts[0].mainTexture;
        }
        float width = texture != null && texture.width > 0 ? texture.width : 1f;
        float height = texture != null && texture.height > 0 ? texture.height : 1f;
        return new Bounds(Vector3.zero, new Vector3(width, height, 0f));
    }
}
