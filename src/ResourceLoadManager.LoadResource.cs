using UnityEngine;

public partial class ResourceLoadManager
{
    /// <summary>
    /// Resources.Load, cached under path when isCache.
    /// </summary>
    public T LoadResource<T>(string path, bool isCache) where T : UnityEngine.Object
    {
        if (ht.ContainsKey(path))
        {
            return ht[path] as T;
        }
        T resource = Resources.Load<T>(path);
        CacheAndTips(path, resource, isCache);
        return resource;
    }

    /// <summary>
    /// An asset of a loaded bundle, cached under "bundle/name" (androiddan and androidipa both use
    /// numbers as names).
    /// </summary>
    public T LoadResource<T>(string name, AssetBundle ab, bool isCache) where T : UnityEngine.Object
    {
        string key = ab.name + "/" + name;
        if (ht.ContainsKey(key))
        {
            return ht[key] as T;
        }
        T resource = ab.LoadAsset<T>(name);
        CacheAndTips(key, resource, isCache);
        return resource;
    }
}
