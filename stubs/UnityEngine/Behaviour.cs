// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && !destroyed && gameObject != null && gameObject.activeInHierarchy)
                {
                    Engine.SendLifecycle(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }
}
