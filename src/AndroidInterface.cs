using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ProtoBuf;
using LitJson;
using System.Collections.Generic;

public class AndroidInterface : MonoBehaviour
{
    private static AndroidInterface instance;
    //安卓手机
    AndroidJavaClass androidJavaClass;
    AndroidJavaObject androidInterface;
    Queue<int> noteQueue = new Queue<int>();
    public static AndroidInterface GetInstance(GameObject par=null)
    {
        if (instance == null)
        {
            GameObject obj = new GameObject("AndroidUnity");
            instance = obj.AddComponent<AndroidInterface>();
            if (par!=null)
                obj.transform.parent = par.transform;
        }
        return instance;
    }
    void Awake()
    {
        androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        androidInterface = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
    }
    void Start()
    {
    }
    void FixedUpdate()
    {
        if (noteQueue.Count > 0)
        {
            int id = noteQueue.Dequeue();
            DrumSignal dSignal = DrumSignalGet.FromSignal(id);
            Singleton<MusicGameManager>.Instance.HitDrumSignal(dSignal);
        }
    }
    public void InstallApk(string path)
    {
        Debug.LogError("apkPath: " + path);
        try
        {
            androidInterface.Call("InstallAPK", path);
        }
        catch(System.Exception e)
        {
            Debug.LogError("安装报错：" + e);
        }
    }
    public bool InstallApkByIntent(string path)
    {
        try {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject intentObj = new AndroidJavaObject("android.content.Intent", intentClass.GetStatic<AndroidJavaObject>("ACTION_VIEW"));
            intentObj.Call<AndroidJavaObject>("setDataAndType", uriClass.CallStatic<AndroidJavaObject>("fromFile", new AndroidJavaObject("java.io.File", new AndroidJavaObject("java.lang.String", path))), new AndroidJavaObject("java.lang.String", "application/vnd.android.package-archive"));
            androidInterface.Call("startActivity", intentObj);
            return true;
        }
        catch {
           return false;
        }
    }
    public string GetMacAddress()
    {
        string value = "error";
        value = androidInterface.Call<string>("GetLocalMacAddressFromIp");

        return value;
    }
    public int GetDeviceCount()
    {
        int count = androidInterface.Call<int>("DeviceCount");

        return count;
    }
    /// <summary>
    /// 停止
    /// </summary>
    public void StopSendMidi()
    {
        androidInterface.Call("StopSendMidi");
    }
    /// <summary>
    /// 激活窗口
    /// </summary>
    /// <param name="info"></param>
    public void SetActiveApp(string info)
    {
        ConnectCAndUnity.GetInstance().SetActiveApp();
    }
    /// <summary>
    /// demo启动安卓Midi设备
    /// </summary>
    public void OpenMidiDevice()
    {
        androidInterface.Call<string>("OpenMidi");
    }
    /// <summary>
    /// 播放完毕退出安卓端Midi设备的数据收发
    /// </summary>
    public void CloseMidiDevice()
    {
        androidInterface.Call<string>("CloseMidi");
    }
    /// <summary>
    /// 启动Midi设备转发的音符回调
    /// </summary>
    /// <param name="info"></param>
    public void AndroidBackFunc(string info)
    {
        MidiDeviceInfo midiDeviceInfo = LitJson.JsonMapper.ToObject<MidiDeviceInfo>(info);
        if (AboutMidi.Midi_State == EMidiState.Play)
        {
            if ( noteQueue.Count == 0)
            {
                noteQueue.Clear();
            }
            noteQueue.Enqueue(midiDeviceInfo.note);
        }
    }
}
[SerializeField]
public class MidiDeviceInfo
{
    public int delayTime;
    public int command;
    public int channel;
    public int note;
	public int dynamics;
	public bool isRight;
	public bool isTimestamp;
}
