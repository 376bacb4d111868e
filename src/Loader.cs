using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Loads assets from Resources by path and remembers them by asset name, so that Unload can take
/// the name.
/// </summary>
public static class Loader
{
    static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

    public static T Load<T>(string path) where T : Object
    {
        return Remember(Resources.Load<T>(path));
    }

    public static async UniTask<T> LoadAsync<T>(string path) where T : Object
    {
        var request = Resources.LoadAsync<T>(path);
        await request;
        return Remember(request.asset as T);
    }

    /// <summary>
    /// Null when the path holds nothing.
    /// </summary>
    public static GameObject Instantiate(string path, Transform parent = null)
    {
        var prefab = Load<GameObject>(path);
        return prefab == null ? null : Object.Instantiate(prefab, parent);
    }

    public static async UniTask<GameObject> InstantiateAsync(string path, Transform parent = null)
    {
        var prefab = await LoadAsync<GameObject>(path);
        return prefab == null ? null : Object.Instantiate(prefab, parent);
    }

    public static void Unload(string name)
    {
        if (loaded.Remove(name, out var asset))
        {
            Resources.UnloadAsset(asset);
        }
    }

    static T Remember<T>(T asset) where T : Object
    {
        if (asset != null)
        {
            loaded[asset.name] = asset;
        }
        return asset;
    }
}
