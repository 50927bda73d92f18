using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 资源管理器，业务单一使用本脚本来加载资源

public partial class ResourceLoadManager : MonoBehaviour {

    static ResourceLoadManager instance;

    private System.Collections.Hashtable ht;

    private Dictionary<AssetBundleName, AssetBundle> dicAssetbundle = new Dictionary<AssetBundleName, AssetBundle>();

    public Dictionary<AssetBundleName, List<Sprite>> dicAssetSprite = new Dictionary<AssetBundleName, List<Sprite>>();
 

    private float loadProcess;
    public float LoadProcess
    {
        get
        {
            if (bundleRequest != null && !bundleRequest.isDone)
            {
                loadProcess = (currentIndex + bundleRequest.progress) / resourceBundle.Count;
            }

            return loadProcess;
        }
    }

    private int currentIndex;

    private AssetBundleCreateRequest bundleRequest;

    public List<AssetInfo> resourceBundle = new List<AssetInfo>() ;

    //创建单例
    public static ResourceLoadManager GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("ResourseLoadManager");
            instance = go.AddComponent<ResourceLoadManager>();
            if (par != null)
            {
                go.transform.parent = par;
            }
        }
        return instance;
    }

    void Awake()
    {
        ht = new System.Collections.Hashtable();
    }

    public void Init()
    {
        //  添加Imagebundle
#if UNITY_ANDROID
        AddAssetBundleInfo(AssetBundleName.androiddan, AssetType.NormalPicture);
        AddAssetBundleInfo(AssetBundleName.androidanimalhitanim, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.androidfruithitanim, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.androidstarboom, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.androidoverstar, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.androidbookbg, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.androidmissionwin, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.androidmissionlose, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.androidmissiongift, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.androidbirdfly, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.androidsunmove, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.androidhandhit, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.androidipa, AssetType.NormalPicture);
#else
        AddAssetBundleInfo(AssetBundleName.ipadan,AssetType.NormalPicture);
        AddAssetBundleInfo(AssetBundleName.ipaanimalhitanim, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.ipafruithitanim, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.ipastarboom, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.ipaoverstar, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.ipabookbg, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.ipamissionwin, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.ipamissionlose, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.ipamissiongift, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.ipabirdfly, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.ipasunmove, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.ipahandhit, AssetType.Animation);
        AddAssetBundleInfo(AssetBundleName.ipaipa, AssetType.NormalPicture);
#endif
    }

    private void AddAssetBundleInfo(AssetBundleName objName, AssetType objType)
    {
        AssetInfo info = new AssetInfo(objName, objType);
        if (objType == AssetType.Animation)
        {
            List<Sprite> addSprite = new List<Sprite>();
            dicAssetSprite.Add(objName,addSprite);
        }
        resourceBundle.Add(info);
    }

    public void LoadAssetBundleFile(Action action)
    {
        loadProcess = 0;
        bundleRequest = null;
        currentIndex = 0;
        StartCoroutine(LoadAssetBundle(0, resourceBundle.Count, action));
    }

    IEnumerator LoadAssetBundle(int beginPos ,int endPos,Action action)
    {
        currentIndex = beginPos;
        string filePath = Singleton<AliYunDownload>.Instance.effectFilePathLocal + resourceBundle[beginPos].assetName.ToString() ;
        AssetBundleCreateRequest assetObj = AssetBundle.LoadFromFileAsync(filePath);
        bundleRequest = assetObj;
        yield return assetObj;
        AssetBundle obj = assetObj.assetBundle;
        AssetBundleName objName = resourceBundle[beginPos].assetName;
        // A missing or corrupt file gives no bundle: it is skipped and the chain goes on.
        if (obj != null)
        {
            dicAssetbundle.Add(objName, obj);

            // Waited for, so that action runs only once every sprite list is filled.
            if (resourceBundle[beginPos].assetType == AssetType.Animation)
            {
                yield return StartCoroutine(LoadSpriteAsync(obj, objName));
            }
        }

        beginPos++;
        if (beginPos < endPos)
        {
            StartCoroutine(LoadAssetBundle(beginPos,endPos,action));
        }
        else
        {
            action();
        }
    }

    IEnumerator LoadSpriteAsync(AssetBundle obj,AssetBundleName objName)
    {
        AssetBundleRequest spriteRequest = obj.LoadAllAssetsAsync<Sprite>();
        yield return spriteRequest ;
        object[] objSprite = spriteRequest.allAssets;
        List<Sprite> addSprite = new List<Sprite>();
        for(int i=0;i<objSprite.Length;i++)
        {
            addSprite.Add((Sprite)objSprite[i]);
        }
        dicAssetSprite[objName] = addSprite;
    }

    /// <summary>
    /// 资源为空时提示，否则按需缓存
    /// </summary>
    /// <param name="path"></param>
    /// <param name="resource"></param>
    /// <param name="isCache"></param>
    void CacheAndTips<T>(string path, T resource, bool isCache) where T : UnityEngine.Object
    {
        if (resource == null)
        {
            Debug.LogError(GetType() + "/GetInstance()/TResource 提取的资源找不到，请检查。 path=" + path);
        }
        else if (isCache)
        {
            ht.Add(path, resource);
        }
    }

    /// <summary>
    /// 加载资源并克隆
    /// </summary>
    /// <param name="path"></param>
    /// <param name="isCache"></param>
    /// <returns></returns>
    public GameObject LoadAssetOfResource(string path, bool isCache = false)
    {
        GameObject prefab = LoadResource<GameObject>(path, isCache);
        GameObject obj = null;
        if (prefab == null)
        {
            Debug.LogError(GetType() + "/LoadAsset()/克隆资源不成功，请检查。 path=" + path);
        }
        else
        {
            obj = GameObject.Instantiate<GameObject>(prefab);
        }
        return obj;
    }

    public GameObject LoadGameObjectOfBundle(AssetBundleName assetPackage, string fileName, bool isCache = false)
    {
        GameObject prefab = null;

        if (dicAssetbundle.ContainsKey(assetPackage))
        {
            prefab = LoadResource<GameObject>(fileName, dicAssetbundle[assetPackage], isCache);
        }

        GameObject obj = null;
        if (prefab != null)
        {
            obj = GameObject.Instantiate<GameObject>(prefab);
        }
        if (obj == null)
        {
            Debug.LogError(this.GetType() + "/LoadAsset()/克隆资源不成功，请检查。 path=" + fileName);
        }

        return obj;
    }
    
    /// <summary>
    /// 加载Bundle资源中Sprite
    /// </summary>
    /// <param name="assetPackage"></param>
    /// <param name="fileName"></param>
    /// <param name="isCache"></param>
    /// <returns></returns>
    public Sprite LoadSpriteOfBundle(AssetBundleName assetPackage, string fileName, bool isCache = false)
    {
        Sprite sprite = null;

        if (dicAssetbundle.ContainsKey(assetPackage))
        {
            sprite = LoadResource<Sprite>(fileName, dicAssetbundle[assetPackage], isCache);
        }

        if (sprite == null)
        {
            Debug.LogError(this.GetType() + "/LoadAsset()/克隆资源不成功，请检查。 path=" + fileName);
        }

        return sprite;
    }

}


public class AssetInfo
{
    public AssetBundleName assetName;
    public AssetType assetType;

    public AssetInfo(AssetBundleName name,AssetType type)
    {
        assetName = name;
        assetType = type;
    }
}
