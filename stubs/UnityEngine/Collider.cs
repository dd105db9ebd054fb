// Stand-in for UnityEngine.Collider, BoxCollider and SphereCollider (what Physics.Raycast hits).
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal virtual bool ContainsXY(Vector3 point)
        {
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;
        [SerializeField]
        private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        /// <summary>
        /// Rotation is ignored, unlike Unity: size (2,1,1) at scale (3,1,1) spans 6 units in x even
        /// when the object is turned.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 worldCenter = transform.position + Vector3.Scale(center, scale);
                Vector3 worldSize = Vector3.Scale(size, scale);
                worldSize = new Vector3(Mathf.Abs(worldSize.x), Mathf.Abs(worldSize.y), Mathf.Abs(worldSize.z));
                return new Bounds(worldCenter, worldSize);
            }
        }

        internal override bool ContainsXY(Vector3 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    /// <summary>
    /// Keeps Collider's zero-size bounds and false XY test, unlike Unity's sphere.
    /// </summary>
    public class SphereCollider : Collider
    {
        [SerializeField]
        private Vector3 m_Center = Vector3.zero;
        [SerializeField]
        private float m_Radius = 0.5f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }
    }
}
