/*
 * Bootstraps the app on an object kept across scene loads: it keeps the app running in the
 * background, records the screen aspect class on GameManager, and derives the download and asset
 * storage roots from the persistent data path. It then initializes the resource loader and the
 * connection object on this transform and opens the start window.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStart : MonoBehaviour
{

    public Text disPlay;
    public string deviceUniqueIdentifier = "YOUR_DEVICE_ID";
    public string userToken = "YOUR_USER_TOKEN";
    public string instrumentId = "7";
    public int mofangCourseId = 102;
    public int songBookId = 14;
    public int songType = 46;

    void Awake()
    {
        DontDestroyOnLoad(this);
        Application.runInBackground = true;
        // The ratio is truncated to a whole percentage, so 1920x1200 gives 160 and 1920x1080 gives
        // 177 (177.7 truncated); any other ratio leaves screenRatio unchanged.
        switch ((int)(Screen.width * 1f / Screen.height * 100f))
        {
            case 160:
                Singleton<GameManager>.Instance.screenRatio = ScreenRatio.ratio1200;
                break;
            case 177:
                Singleton<GameManager>.Instance.screenRatio = ScreenRatio.ratio1080;
                break;

        }

        string androidRoot = Application.persistentDataPath;
        // Keeps the part of the path before the last "Android"; if that text is absent,
        // LastIndexOf returns -1 and Substring throws.
        androidRoot = androidRoot.Substring(0, androidRoot.LastIndexOf("Android"));
        Singleton<AliYunDownload>.Instance.androidRoot = androidRoot;
        androidRoot = androidRoot + "ValdeDorMoFang";
        Singleton<AliYunDownload>.Instance.AssetFilePathInit(androidRoot);

        Singleton<AliYunDownload>.Instance.SetFilePathInit(Application.persistentDataPath);
        //初始化资源加载管理器
        ResourceLoadManager.GetInstance(gameObject.transform).Init();

        ConnectCAndUnity.GetInstance(gameObject.transform);
        //打开启始窗口
        UIManager.GetInstance().ShowUIWindow(WindowName.StartWindow.ToString());

        
    }



}
