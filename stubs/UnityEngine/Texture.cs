// Stand-in for UnityEngine.Texture: a size, no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal Texture()
        {
        }

        public int width { get; internal set; }

        public int height { get; internal set; }
    }
}
