// Stand-in for UnityEngine.ParticleSystem: Play, Stop and Clear do nothing (no particles here).
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public void Play(bool withChildren = true)
        {
        }

        public void Stop(bool withChildren = true)
        {
        }

        public void Clear(bool withChildren = true)
        {
        }
    }
}
