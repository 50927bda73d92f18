/*
 * Polls network reachability and drives the server heartbeat; nothing runs unless the owner calls
 * Update(float) with the elapsed seconds. Once a second it checks reachability, and after more
 * than two failed checks in a row it pauses the MIDI and shows a tip. Every five seconds, while
 * logged in with heartbeats enabled and the network reachable, it sends a heartbeat and may also
 * send a class-room request. The reply handlers react to other logins, account problems, timeouts
 * and repeated server errors, and heartErrorCount links the success and error handlers.
 */
using LitJson;
using UnityEngine;

public class CheckInternet : Singleton<CheckInternet>
{
    /// <summary>
    /// Written only while the network is reachable, so it keeps its last value when the network
    /// drops.
    /// </summary>
    public InternetType currentType;

    /// <summary>
    /// 检查 网络是否通畅
    /// </summary>
    public bool IsInternet()
    {
        // Returns true for any reachable network, Wi-Fi or carrier data alike.
        bool isReachable = false;
        if (Application.internetReachability == NetworkReachability.NotReachable)  // 没网络
        {

            isReachable = false;
        }
        else
        {
            isReachable = true;

            if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)    // 当前是WIFI
            {
                currentType = InternetType.wifi;
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)  //  移动数据网络
            {
                currentType = InternetType.Data;
            }
        }
        return isReachable;
    }

    private const float checkTime = 5f;
    /// <summary>
    /// Counts consecutive failed once-a-second reachability checks; any successful check resets it
    /// to 0.
    /// </summary>
    private float offlineCount = 0;
    private float heartTime = checkTime;
    /// <summary>
    /// Starts at 1, so the first reachability check comes one second after the first Update.
    /// </summary>
    private float netCheckTime = 1;
    /// 服务器心跳的异常次数
    private int heartErrorCount = 0;

    public void Update(float delTime)
    {
        heartTime -= delTime;
        netCheckTime -= delTime;

        if (netCheckTime < 0)
        {
            netCheckTime = 1;
            if (IsInternet())
            {
                offlineCount = 0;
            }
            else
            {
                offlineCount++;
                // The third consecutive failure, about three seconds offline, pauses the MIDI and
                // shows the tip. Each further failed second repeats both calls, because the
                // counter is only reset by a successful check.
                if (offlineCount > 2)
                {
                    GameInterface.GetInstance().PauseMidi();
                    GameInterface.GetInstance().OpenTips(TipName.internetExp);
                }
            }
        }


        // 登陆过之后，发送 心跳  每5秒一次
        if (Singleton<GameManager>.Instance.isLogin && Singleton<GameManager>.Instance.isSendHeart && heartTime < 0)
        {
            if (IsInternet())
            {
                MusicGameNet.GetInstance().HeartBeat(HeartBeat, ExceptionHeart);
                // While isOneMore is false and the MIDI is in ClosePlay, each heartbeat also sends
                // CancelEnterClassRoom(1, ...). A success reply to that request opens the class
                // tips.
                if (!Singleton<GameManager>.Instance.isOneMore && AboutMidi.Midi_State == EMidiState.ClosePlay)
                {
                    MusicGameNet.GetInstance().CancelEnterClassRoom(1, ClassInfo);
                }
            }
            // Reset even when offline, so a skipped heartbeat waits a full five seconds instead of
            // retrying on the next frame.
            heartTime = checkTime;
        }

    }

    private void ClassInfo(LitJson.JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            JsonData classRoomInfo = data["classRoomInfo"];
            // The classRoomInfo node is serialised again and mapped onto ClassRoomInfo by member
            // name, which gives the tip its class number, teacher name and IP address.
            ClassRoomInfo classRoom = JsonMapper.ToObject<ClassRoomInfo>(classRoomInfo.ToJson());

            GameInterface.GetInstance().OpenTips(TipName.classTips, classRoom.classNumber, classRoom.teacherName, classRoom.ipAdd);
        }


    }

    private void ExceptionHeart(JsonData data)
    {
        string code = data["code"].ToString();
        // Code 600 shows the timeout tip on every occurrence, without touching the error count.
        if (code == "600")
        {
            GameInterface.GetInstance().OpenTips(TipName.requestTimeout);
        }
        else if (code == "700")
        {
            // Code 700 adds to the count, and the server tip appears from the second such error
            // on. Only a successful heartbeat sets the count back to 0, so errors need not be
            // consecutive.
            heartErrorCount++;
            if (heartErrorCount > 1)
            {
                // 服务器连接异常
                GameInterface.GetInstance().OpenTips(TipName.serverExp);
            }
        }
    }

    // 判断是否被挤下，账号是否在线等等信息 只做User模式
    private void HeartBeat(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();

        if (code == "200" && message == "success")
        {
            heartErrorCount = 0;

            JsonData info = data["serverInfo"];
            string state = info["state"].ToString();

            // Only states 2 and 3 act: each disconnects the socket first and then shows its tip.
            // States 1, 4 and unknown states do nothing.
            switch (state)
            {
                case "1": // 在线
                    break;
                case "2":  // 其他人登陆
                    SocketUnity.GetInstance().Disconnect();
                    GameInterface.GetInstance().OpenTips(TipName.otherLogin);
                    break;
                case "3":  // 账号异常，可能别人代你登陆
                    SocketUnity.GetInstance().Disconnect();
                    GameInterface.GetInstance().OpenTips(TipName.accountExp);
                    break;
                case "4":  // 离线
                    break;
                default:
                    break;
            }
        }
    }

}
