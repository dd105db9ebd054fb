// Stand-in for UnityEngine.AssetBundle: nothing is loaded from it.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal AssetBundle()
        {
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
