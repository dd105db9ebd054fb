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

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return ownerObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return ownerObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void SendMessage(string methodName, object value = null)
        {
            ownerObject.SendMessage(methodName, value);
        }
    }
}
