/*
 * A single shared Hashtable serves as a key/value cache.
 */
using System.Collections;
using ClassExtentions;

/// <summary>
/// リソースキャッシュ
/// </summary>
public class ResourceCache : SingletonClass<ResourceCache>
{
    public Hashtable _cache = new Hashtable();

    public static void AddCache(string key,object value)
    {
        // Only the first value stored for a key is kept, and later adds are ignored.
        if(!instance._cache.ContainsKey(key))
        {
            instance._cache.Add(key, value);
        }
    }

    public static T GetCache<T>(string key) where T : new()
    {
        if (instance._cache.ContainsKey(key))
        {
            // The cast throws if the stored object is not a T. A missing key returns default(T).
            return (T)instance._cache[key];
        }

        return default(T);
    }

    public static void ClearCache()
    {
        instance._cache.Clear();
    }
}
