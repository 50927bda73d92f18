using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConnectCAndUnity : MonoBehaviour,IMsgReceiver {
    private static ConnectCAndUnity instance;

    public Text tips;
    public static Transform root;
    public OnComplete OnCompleteDownload;
    private bool isGaming;
    public Queue<ResultType> handle;
    //失去焦点超过两小时后退出
     DateTime unFocusTime;
     float maxUnFocusTime = 2 * 60 * 60;
    public static ConnectCAndUnity GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            GameObject obj = new GameObject("ConnectCAndUnity");
            instance = obj.AddComponent<ConnectCAndUnity>();
            if (par != null)
            {
                root = par;
                obj.transform.parent = par;
            }
        }
        return instance;
    }
    public void DisPlay(string content)
    {
    }
    public void SetActiveApp()
    {
        tips.gameObject.Hide();
    }
    public void Gaming()
    {
        isGaming = true;
    }
    void Awake()
    {
        handle = new Queue<ResultType>();
        GameObject tempCanvas = GameObject.FindGameObjectWithTag("_TagCanvas");
        tips = tempCanvas.transform.Find("Fixed/Text").GetComponent<Text>();
        unFocusTime = DateTime.Now;
    }
    void Update()
    {
        if (handle.Count > 0)
        {
            switch(handle.Dequeue())
            {
                case ResultType.dowanload://下载完成
                    if (OnCompleteDownload != null)
                    {
                        OnCompleteDownload();
                        OnCompleteDownload = null;
                    }
                    break;
                case ResultType.error://异常操作
                    if(isGaming)
                    {
                        isGaming = false;
                        if(Singleton<GameManager>.Instance.chooseSongInfo.levelId!=6)
                            MusicGameNet.GetInstance().GetFeelInfo(2, GameInterface.GetInstance(null).GetFeeEndServer);
                    }
                    if(Singleton<CheckInternet>.Instance.IsInternet())
                    {
                        GameInterface.GetInstance().OpenTips(TipName.requestTimeout, null, null, null);
                    }
                    else
                    {
                        GameInterface.GetInstance().OpenTips(TipName.internetExp, null, null, null);
                    }
                        break;
            }
        }
        

    }
    
    private void OnApplicationFocus(bool focus)
    {
        //关闭进入激活
        if (focus)
        {
            Singleton<GameManager>.Instance.isFocus = false;
            //如果超过2小时退出
            if ((DateTime.Now - unFocusTime).TotalSeconds > maxUnFocusTime)
            {
                try
                {
                    Application.Quit();
                }catch(Exception e)
                {
                    DisPlay(e.ToString());
                }
            }
            unFocusTime = DateTime.Now;
        }
        //打开激活
        else
        {
            if (Singleton<GameManager>.Instance.isOneMore)
            {
                MusicGameNet.GetInstance().EnterOrQuitClassRoom(Singleton<GameManager>.Instance.classRoomInfo.classNumber, 2, GameInterface.GetInstance(null).QuitClassRoom);
                 SocketUnity.GetInstance().Disconnect();
               
                Time.timeScale = 1f;
                AudioManager.GetInstance().StopOrder();
                UnityMidi.MidiPlayer.GetInstance().StopPlayMidi();
                AboutMidi.Midi_State = EMidiState.Stop;
                //关闭弹框
                UIManager.GetInstance().CloseAllWindow();
                UIManager.GetInstance().ShowUIWindow(WindowName.JoinClassRoomWindow.ToString());
            }
            else if (Singleton<GameManager>.Instance.isLogin && Singleton<GameManager>.Instance.isSendHeart)
            {
                GameInterface.GetInstance().OnBackGround();
                Singleton<GameManager>.Instance.isFocus = true;
            }
            unFocusTime= DateTime.Now;
        }
        
    }
  
}
