// Stand-in for UnityEngine.Material: holds the texture the game assigns.
namespace UnityEngine
{
    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }
}
