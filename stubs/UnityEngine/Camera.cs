// Stand-in for UnityEngine.Camera: orthographic, 1 world unit = 1 pixel, centred on its position.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public int pixelWidth => Screen.width;

        public int pixelHeight => Screen.height;

        /// <summary>
        /// Takes the first enabled camera on an active object; Unity also requires the MainCamera
        /// tag.
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllGameObjects)
                {
                    if (!go.activeInHierarchy)
                    {
                        continue;
                    }
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                    {
                        return cam;
                    }
                }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + position.x - pixelWidth / 2f, p.y + position.y - pixelHeight / 2f, p.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(position.x - p.x + pixelWidth / 2f, position.y - p.y + pixelHeight / 2f, position.z - p.z);
        }
    }
}
