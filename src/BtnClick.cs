/*
 * Test buttons that drive game flows by hand, each handler writing shared static or singleton
 * state and leaving the reply to another object. Click and Click1 fake a perfect result from the
 * MIDI note count and send it. Click2 drops the socket. Click3 switches scenes and loads a song,
 * and Click4 sends a registration request whose reply is logged by its code.
 */
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BtnClick : MonoBehaviour{

    private void Start()
    {

       
    }

    private static System.Action db;

   public void Click()
    {
          // A perfect run is faked from the note count alone: with 120 notes, the score is 120,
          // misses are 0 and the max combo is 120.
          AboutMidi.Game_GetScore = AboutMidi.List_MidiData.Count;
          AboutMidi.GameOve_MissCount = 0;
          AboutMidi.Max_Combo = AboutMidi.List_MidiData.Count;

          // The shared openPauseWindow delegate is replaced before the save request is sent; when
          // it is invoked, it fetches the server rank info.
          GameInterface.openPauseWindow = () =>{
            GameInterface.GetInstance().GetServerRankInfo();
        };

        

        MusicGameNet.GetInstance().SaveStudyRecordEnd(GameInterface.GetInstance().SaveEndServer);
    }


    public void Click1()
    {
        // 测试确认文件
        Singleton<GameManager>.Instance.confirmSongInfo.totleScore = AboutMidi.List_MidiData.Count;
        Singleton<GameManager>.Instance.confirmSongInfo.score = AboutMidi.List_MidiData.Count;
        Singleton<GameManager>.Instance.confirmSongInfo.miss = 0;
        Singleton<GameManager>.Instance.confirmSongInfo.maxCombo = AboutMidi.List_MidiData.Count;

        // Sends the confirm record just filled with the same faked perfect result as Click, with
        // total score, score and max combo all equal to the note count.
        MusicGameNet.GetInstance().EndCorfirmRecord(GameInterface.GetInstance().SaveConfirmEnd);
    }

    public void Click2()
    {
        // Only the socket is dropped; no window or scene change follows.
        SocketUnity.GetInstance().Disconnect();
    }


    public void Click3()
    {
        UIManager.GetInstance().CloseAllWindow();
        UnityEngine.SceneManagement.SceneManager.LoadScene(3);

        // The 0.1 s delay lets the LoadScene request run before the MIDI file is loaded; GameInterface
        // outlives the scene load that destroys this button.
        GameInterface.GetInstance().DelayDo(Testmidi1, 0.1f);
    }

    void Update()
    {
    }

    public void Click4()
    {
        MusicGameNet.GetInstance().GetRegisterUser("哈哈哈", "19900000000", "123456", "0000", GetRegisterUserServer);
    }
    /// <summary>
    /// Only three replies are logged: code 200 with message success, code 402, and code 400 with
    /// message 2. Any other combination is ignored. Both fields are read by indexer, so the reply
    /// must contain code and message.
    /// </summary>
    private void GetRegisterUserServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // 注册成功
            Debug.LogError("1111");
        }
        else if (code == "402")
        {
            // 手机已经被注册过了
            Debug.LogError("2222");
        }
        else if (code == "400" && message == "2")
        {
            // 验证码错误
            Debug.LogError("33333");
        }
    }

    private void Testmidi()
    {
        GameInterface.GetInstance().LoadGameFile("★★★☆☆逆战", "80", 120, EGameMode.FruitMode);
    }

    private void Testmidi1()
    {
        GameInterface.GetInstance().LoadGameFile("★★★☆☆小苹果", "38", 126, EGameMode.FruitMode);
    }
}
