// Stand-in for the Unity engine (AssetBundle): the bundle file is a placeholder listing its asset names, one a line; assets load as blanks with those names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly string[] assetNames;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        AssetBundle(string[] names)
        {
            assetNames = names;
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundle bundle = null;
            if (File.Exists(path))
            {
                bundle = new AssetBundle(File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0).ToArray());
                bundle.name = Path.GetFileName(path);
            }
            else
            {
                Debug.LogError("Unable to open archive file: " + path);
            }
            return new AssetBundleCreateRequest(bundle);
        }

        public string[] GetAllAssetNames()
        {
            return (string[])assetNames.Clone();
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            foreach (string assetName in assetNames)
            {
                if (string.Equals(assetName, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(assetName), name, StringComparison.OrdinalIgnoreCase))
                {
                    return Blank(assetName, type);
                }
            }
            return null;
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object
        {
            return LoadAllAssetsAsync(typeof(T));
        }

        public AssetBundleRequest LoadAllAssetsAsync(Type type)
        {
            return new AssetBundleRequest(assetNames.Select(n => Blank(n, type)).ToArray());
        }

        // One blank asset per name and type, the same object on every load as in Unity.
        Object Blank(string assetName, Type type)
        {
            string key = type.FullName + "|" + assetName;
            Object asset;
            if (!loaded.TryGetValue(key, out asset))
            {
                string shortName = Path.GetFileNameWithoutExtension(assetName);
                if (type == typeof(GameObject))
                {
                    GameObject prefab = new GameObject(shortName);
                    prefab.m_Asset = true;
                    prefab.m_Placeholder = true;
                    asset = prefab;
                }
                else
                {
                    asset = Resources.Blank(type, shortName);
                }
                loaded[key] = asset;
            }
            return asset;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle)
        {
            assetBundle = bundle;
        }

        public AssetBundle assetBundle { get; }

        public override bool isDone
        {
            get { return true; }
        }

        public override float progress
        {
            get { return 1f; }
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object[] assets)
        {
            allAssets = assets;
        }

        public Object[] allAssets { get; }

        public override bool isDone
        {
            get { return true; }
        }

        public override float progress
        {
            get { return 1f; }
        }
    }
}
