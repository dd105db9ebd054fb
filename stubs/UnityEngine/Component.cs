// Stand-in for UnityEngine.Component: the part of a GameObject every component shares.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject ownerObject;

        public GameObject gameObject
        {
            get { return ownerObject; }
            internal set { ownerObject = value; }
        }

        public Transform transform => ownerObject?.transform;

        public override string name
        {
            get { return ownerObject != null ? ownerObject.name : base.name; }
            set
            {
                if (ownerObject != null)
                {
                    ownerObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get { return ownerObject.tag; }
            set { ownerObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return ownerObject.GetComponent<T>();
        }
    }
}
