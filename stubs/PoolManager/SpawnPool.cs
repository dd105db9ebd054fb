// Stand-in for PathologicalGames' SpawnPool: reuses despawned instances of a prefab.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        private readonly Dictionary<Transform, Transform> prefabOfSpawned = new Dictionary<Transform, Transform>(ReferenceEqualityComparer.Instance);
        private readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>(ReferenceEqualityComparer.Instance);
        private string registeredName;

        private void Awake()
        {
            // Registers under the GameObject's name as it stands, while PoolManager's SpawnPool
            // uses its poolName, by default that name with "Pool" removed.
            registeredName = name;
            PoolManager.Pools.Add(registeredName, this);
        }

        private void OnDestroy()
        {
            PoolManager.Pools.Remove(registeredName, this);
        }

        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, null, null);
        }

        /// <summary>
        /// This stub neither plays the particle system nor despawns it later, unlike PoolManager's
        /// SpawnPool, which despawns a spawned particle system once it has finished.
        /// </summary>
        public ParticleSystem Spawn(ParticleSystem prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab.transform, pos, rot).GetComponent<ParticleSystem>();
        }

        public void Despawn(Transform instance)
        {
            Transform prefab;
            if (instance == null || !prefabOfSpawned.TryGetValue(instance, out prefab))
            {
                Debug.Log("SpawnPool " + name + ": not spawned here: " + (instance == null ? "null" : instance.name));
                return;
            }
            prefabOfSpawned.Remove(instance);
            instance.gameObject.SetActive(false);
            instance.SetParent(transform, false);
            despawned[prefab].Add(instance);
        }

        public bool IsSpawned(Transform instance)
        {
            return instance != null && prefabOfSpawned.ContainsKey(instance);
        }

        private Transform Spawn(Transform prefab, Vector3? pos, Quaternion? rot)
        {
            List<Transform> free;
            if (!despawned.TryGetValue(prefab, out free))
            {
                free = new List<Transform>();
                despawned[prefab] = free;
            }
            free.RemoveAll(t => t == null);
            Transform instance;
            if (free.Count > 0)
            {
                instance = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
            }
            else
            {
                instance = Object.Instantiate(prefab.gameObject).transform;
                instance.SetParent(transform, false);
            }
            if (pos.HasValue)
            {
                instance.position = pos.Value;
            }
            if (rot.HasValue)
            {
                instance.rotation = rot.Value;
            }
            prefabOfSpawned[instance] = prefab;
            instance.gameObject.SetActive(true);
            return instance;
        }
    }
}
