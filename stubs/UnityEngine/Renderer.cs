// Stand-in for UnityEngine.Renderer, MeshFilter and Mesh (bounds only; nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        private Bounds m_Bounds;

        public Bounds bounds
        {
            get { return m_Bounds; }
            set { m_Bounds = value; }
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField]
        private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
}
