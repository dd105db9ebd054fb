// Stand-in for PathologicalGames' PoolManager: the spawn pools, by name.
using System.Collections.Generic;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>
    /// Offers only a name lookup, unlike PoolManager's SpawnPoolsDict, which also has Create,
    /// ContainsKey and TryGetValue.
    /// </summary>
    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string key]
        {
            get
            {
                SpawnPool pool;
                if (!pools.TryGetValue(key, out pool) || pool == null)
                {
                    throw new KeyNotFoundException("PoolManager: no spawn pool named " + key);
                }
                return pool;
            }
        }

        internal void Add(string key, SpawnPool pool)
        {
            pools[key] = pool;
        }

        internal void Remove(string key, SpawnPool pool)
        {
            SpawnPool current;
            if (pools.TryGetValue(key, out current) && ReferenceEquals(current, pool))
            {
                pools.Remove(key);
            }
        }
    }
}
