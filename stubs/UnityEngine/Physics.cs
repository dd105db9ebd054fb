// Stand-in for UnityEngine.Physics and RaycastHit: rays along +z through colliders' x/y boxes.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        internal Vector3 point;
        internal float distance;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = Cast(origin, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
        {
            return Cast(origin, Mathf.Infinity, DefaultRaycastLayers);
        }

        /// <summary>
        /// The callers' direction never reaches here, so in this stub every ray runs along +z, and
        /// a collider whose box starts behind origin still hits with a negative distance, unlike
        /// Unity, which casts along direction and only ahead.
        /// </summary>
        private static RaycastHit[] Cast(Vector3 origin, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in Engine.AllGameObjects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    Collider col = c as Collider;
                    if (col == null || col.destroyed || !col.enabled || !col.ContainsXY(origin))
                    {
                        continue;
                    }
                    float z = col.bounds.min.z;
                    float distance = z - origin.z;
                    if (distance > maxDistance)
                    {
                        continue;
                    }
                    RaycastHit hit = new RaycastHit();
                    hit.collider = col;
                    hit.point = new Vector3(origin.x, origin.y, z);
                    hit.distance = distance;
                    hits.Add(hit);
                }
            }
            return hits.OrderBy(h => h.point.z).ToArray();
        }
    }
}
