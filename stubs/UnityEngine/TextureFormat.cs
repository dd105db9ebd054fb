// Stand-in for UnityEngine.TextureFormat.
namespace UnityEngine
{
    public enum TextureFormat
    {
        /// <summary>
        /// RGB24 is 0 here, unlike Unity, where it is 3 among many other formats.
        /// </summary>
        RGB24
    }
}
