/*
 * Pause popup for the game scene with three toggles, New, Continue and Exit. New and Exit choose
 * their path by mode in the order mission, homework, AB (Exit only), login, then offline. Several
 * paths store a delegate on GameInterface and start a network request, so the window only closes
 * or navigates when that delegate is invoked. OnEnable arranges the toggles for the mode and
 * OnDisable restores them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class PauseWindow : BaseUIWindow
{
    private GameObject New;
    private GameObject Continue;
    private GameObject Exit;

    private string chooseWindow;
    private SongInfoLocal chooseSong = Singleton<GameManager>.Instance.chooseSongInfo;

    void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.Scene = EGameScene.Game;

        New = transform.Find("New").gameObject;
        Continue = transform.Find("Continue").gameObject;
        Exit = transform.Find("Exit").gameObject;

        // Handlers act only on value true, and OnDisable sets each isOn back to false, so every
        // press turns a toggle on and fires its action once. The reset raises onValueChanged with
        // false, which is ignored.
        New.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
        {
            if (value)
            {
                if (MacroPara.isMission)
                {
                    CloseUIWindow();
                    MusicGameNet.GetInstance().StartCorfirmRecord(GameInterface.GetInstance().SaveConfirmStart);
                }
                else if (Singleton<GameManager>.Instance.isHomework)
                {
                    // In homework mode the close-and-save step is stored in
                    // openPauseHomeworkWindow, and GetHomeworkScores is sent with the note count,
                    // score, misses and max combo. Saving happens only when that delegate runs.
                    GameInterface.openPauseHomeworkWindow = delegate () {
                        UIManager.GetInstance().CloseAllWindow();
                        MusicGameNet.GetInstance().SavePratice(1, Singleton<GameManager>.Instance.homeworkListInfo.classNumber, GameInterface.GetInstance().StartSaveHomework);
                    };
                    GameInterface.GetInstance().GetHomeworkScores(AboutMidi.List_MidiData.Count, AboutMidi.Game_GetScore, AboutMidi.GameOve_MissCount, AboutMidi.Max_Combo);
                }
                else if (Singleton<GameManager>.Instance.isLogin)
                {
                    // When logged in, SaveStudyRecordEnd is sent here. The stored delegate, once
                    // invoked, closes the window and starts a new record through
                    // SaveStudyRecordStart.
                    GameInterface.openPauseWindow = delegate () {
                        CloseUIWindow();
                        MusicGameNet.GetInstance().SaveStudyRecordStart(GetSongManager.GetInstance().SaveStartServer);
                    };
                    MusicGameNet.GetInstance().SaveStudyRecordEnd(GameInterface.GetInstance().SaveEndServer);
                }
                else
                {
                    GameManager GM = Singleton<GameManager>.Instance;
                    // Offline play reloads the game file directly from the chosen song's name, id,
                    // speed and studyType cast to EGameMode.
                    GameInterface.GetInstance().LoadGameFile(GM.chooseSongInfo.songName, GM.chooseSongInfo.songId.ToString(), GM.chooseSongInfo.songSpeed, (EGameMode)GM.chooseSongInfo.studyType);
                }
            }
        });
        Continue.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
        {
            if (value)
            {
                // levelId 6 resumes immediately. Other levels first request GetFeelInfo and resume
                // only when the stored openPauseWindow delegate is invoked.
                if (Singleton<GameManager>.Instance.chooseSongInfo.levelId == 6)
                {
                    CloseUIWindow();
                    GameInterface.GetInstance().ContunieMidi();
                }
                else
                {
                    GameInterface.openPauseWindow = delegate () {
                        CloseUIWindow();
                        GameInterface.GetInstance().ContunieMidi();
                    };
                    MusicGameNet.GetInstance().GetFeelInfo(1, GameInterface.GetInstance().GetFeeStartServer);
                }
            }
        });
        Exit.GetComponent<Toggle>().onValueChanged.AddListener(delegate (bool value)
        {
            if (value)
            {
                if (MacroPara.isMission)
                {
                    OpenUIWindow(WindowName.ConfirmConditionWindow.ToString());
                }
                else if (Singleton<GameManager>.Instance.isHomework)
                {
                    GameInterface.openPauseHomeworkWindow = delegate () {
                        UIManager.GetInstance().CloseAllWindow();
                        OpenUIWindow(WindowName.HomeWorkSongWindow.ToString());
                    };
                    GameInterface.GetInstance().GetHomeworkScores(AboutMidi.List_MidiData.Count, AboutMidi.Game_GetScore, AboutMidi.GameOve_MissCount, AboutMidi.Max_Combo);
                }
                else if (Singleton<GameManager>.Instance.isAB)
                {
                    // AB mode sends ClearData to ABWindow through the dispatcher and opens nothing
                    // here.
                    MsgDispatcher.SendEvent(this,WindowName.ABWindow.ToString(), "ClearData");
                }
                else if(Singleton<GameManager>.Instance.isLogin)
                {
                    GameInterface.openPauseWindow = delegate () {
                        OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
                    };
                    MusicGameNet.GetInstance().SaveStudyRecordEnd(GameInterface.GetInstance().SaveEndServer);
                }
                else
                {
                    OpenUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
                }
            }
        });
    }

    /// <summary>
    /// Mission mode hides Continue and AB mode hides New, spacing the remaining two at -170 and
    /// 170. Otherwise all three sit at -250, 0 and 250.
    /// </summary>
    void OnEnable()
    {
        #region 按钮放置位置
        if (MacroPara.isMission)
        {
            New.transform.localPosition = new Vector3(-170, 0, 0);
            Exit.transform.localPosition = new Vector3(170, 0, 0);
            Continue.Hide();
        }
        else if (Singleton<GameManager>.Instance.isAB)
        {
            New.Hide();
            Continue.transform.localPosition = new Vector3(-170, 0, 0);
            Exit.transform.localPosition = new Vector3(170, 0, 0);
        }
        else
        {
            New.transform.localPosition = new Vector3(-250, 0, 0);
            Exit.transform.localPosition = new Vector3(250, 0, 0);
            Continue.transform.localPosition = new Vector3(0, 0, 0);
        }
        #endregion
    }

    void OnDisable()
    {
        // Re-shows both toggles that OnEnable may have hidden, so the next layout starts from all
        // three visible.
        New.Show();
        Continue.Show();
        Exit.GetComponent<Toggle>().isOn = false;
        Continue.GetComponent<Toggle>().isOn = false;
        New.GetComponent<Toggle>().isOn = false;
    }
}
