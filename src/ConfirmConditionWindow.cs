/*
 * Shows the current confirmation game's number, song, condition and prize, fetched from the server
 * each time the window opens. OnEnable records this window as GameManager.ChooseWindowName and
 * requests game info. ConditionServer stores the parsed result in GameManager.confirmInfo, and
 * ShowConfirmInfo copies it into the labels. When the response has no gameInfo, it shows GameEnd
 * instead. Exit blanks and hides everything and runs both on disable and from ResetWindow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class ConfirmConditionWindow : BaseUIWindow
{
    Text Num;
    Text SongName;
    Text Condition;
    Text Prize_Text;
    GameObject Prize_Image;
    GameObject Start;
    GameObject Start_Image;
    GameObject GameEnd;
    GameObject Back;
    /// <summary>
    /// Cached GameManager instance read by ShowConfirmInfo.
    /// </summary>
    GameManager game;
    // Use this for initialization
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        game = Singleton<GameManager>.Instance;
        Init();
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            Back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.ConfirmConditionWindow;
        MusicGameNet.GetInstance().GetGameInfo(ConditionServer);
    }

    private void Init()
    {
        Num = transform.Find("bg/Num").GetComponent<Text>();
        SongName = transform.Find("bg/SongName").GetComponent<Text>();
        Condition = transform.Find("bg/Condition").GetComponent<Text>();
        Prize_Text = transform.Find("bg/Prize/Prize_Text").GetComponent<Text>();
        Start = transform.Find("bg/start").gameObject;
        Start_Image = transform.Find("bg/start/Image").gameObject;
        GameEnd = transform.Find("GameEnd").gameObject;
        Back = transform.Find("back").gameObject;
        Prize_Image = transform.Find("bg/Prize/Prize_Image").gameObject;
        RegisterEventClick(Back, (go) =>
        {
            OpenUIWindow(WindowName.ConfirmWindow.ToString());
        }, false);
        // Start_Image is shown on tap, before the server answers; StartCorfirmRecord passes its
        // response to GameInterface.SaveConfirmStart.
        RegisterEventClick(Start, (go) =>
        {
            Start_Image.Show();
            MusicGameNet.GetInstance().StartCorfirmRecord(GameInterface.GetInstance().SaveConfirmStart);
        }, false);
    }

    private void ShowConfirmInfo()
    {
        Num.text = game.confirmInfo.gameNum.ToString();
        SongName.CheckNameCount(game.confirmInfo.gameName);
        Condition.text = game.confirmInfo.gameCondition;
        // gamePrompt "0" selects the prize image; any other value is shown as prize text.
        if (game.confirmInfo.gamePrompt == "0")
        {
            Prize_Image.Show();
            Prize_Text.gameObject.Hide();
        }
        else
        {
            Prize_Text.text = game.confirmInfo.gamePrompt;
            Prize_Text.gameObject.Show();
            Prize_Image.Hide();
        }
    }

    private void ConditionServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {

            // A successful response without gameInfo shows only the GameEnd panel and leaves
            // confirmInfo unchanged.
            if (!data.ContainsKey("gameInfo"))
            {
                GameEnd.Show();
            }
            else
            {
                GameEnd.Hide();
                JsonData gameInfo = data["gameInfo"];
                Singleton<GameManager>.Instance.confirmInfo = JsonMapper.ToObject<ConfirmInfo>(gameInfo.ToJson());
                ShowConfirmInfo();
            }
        }

    }
    private void Exit()
    {
        GameEnd.Hide();
        // The chained assignment sets all four labels to empty.
        Prize_Text.text = Num.text = Condition.text = SongName.text = string.Empty;
        Prize_Text.gameObject.Hide();
        Prize_Image.Hide();
        Start_Image.Hide();
    }

    void OnDisable()
    {
        Exit();
    }

    public override void ResetWindow()
    {
        Exit();
    }


}
