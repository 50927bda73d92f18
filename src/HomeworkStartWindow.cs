/*
 * Pop-up that shows the song stored in GameManager.praticeSong and lets the player choose a
 * playback speed before starting it. OnEnable fills the labels, copies the song's speed into
 * GameManager.speed and resets the step toggles to one. The add and less buttons then change
 * GameManager.speed by the step chosen through the one, five and ten toggles, clamp it to 10..300
 * and redraw it zero-padded. Sure sends MusicGameNet.SavePratice with
 * GameInterface.StartSaveHomework as its callback, and cancel either closes the pop-up or reopens
 * the song list. A "ShowTips" event raised elsewhere flashes a tip for two seconds.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class HomeworkStartWindow : BaseUIWindow
{
    Text songName;
    Text condition;
    Text studyMode;
    Text speed;
    
    Text speedContent;
    GameObject add;
    GameObject less;

    GameObject one;
    GameObject five;
    GameObject ten;

    GameObject sure;
    GameObject cancle;

    GameObject shadow;
    GameObject speedInfo;

    GameObject tip;
    Transform number;

    /// <summary>
    /// Step used by add and less; it is set only by the toggle listeners that SpeedChange installs.
    /// </summary>
    NumberType type;
    int songSpeed;
    
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        // Registered under this window's name, so a "ShowTips" message sent to it runs ShowTips on
        // this instance.
        MsgDispatcher.RegisterEvent(this,WindowName.HomeworkStartWindow,"ShowTips",ShowTips);
        songName = transform.Find("Info/songName").GetComponent<Text>();
        condition = transform.Find("Info/confition").GetComponent<Text>();
        studyMode = transform.Find("Info/studyMode").GetComponent<Text>();
        speed = transform.Find("Info/speed").GetComponent<Text>();
        
        speedContent = transform.Find("SpeedInfo/Speed/content/cont").GetComponent<Text>();
        number = transform.Find("SpeedInfo/Number");
        shadow = transform.Find("Tip").gameObject;
        speedInfo = transform.Find("SpeedInfo").gameObject;
        tip = transform.Find("Tips").gameObject;
        add = transform.Find("SpeedInfo/Speed/add").gameObject;
        less = transform.Find("SpeedInfo/Speed/less").gameObject;
        one = transform.Find("SpeedInfo/Number/one").gameObject;
        five = transform.Find("SpeedInfo/Number/five").gameObject;
        ten = transform.Find("SpeedInfo/Number/ten").gameObject;
        sure = transform.Find("Sure").gameObject;
        cancle = transform.Find("Cancle").gameObject;
        // The listeners are added once in Awake, before the first OnEnable switches the toggles.
        SpeedChange(one, NumberType.one);
        SpeedChange(five, NumberType.five);
        SpeedChange(ten, NumberType.ten);
    }

    void OnEnable()
    {
        ShowSongInfo(Singleton<GameManager>.Instance.praticeSong);
        // All toggles are switched off first, so turning one on below is always a change. That
        // fires its listener and resets the step to one.
        for (int i = 0; i < number.childCount; i++)
        {
            number.GetChild(i).GetComponent<Toggle>().isOn = false;
        }
        one.GetComponent<Toggle>().isOn = true;
    }

    void ShowSongInfo(PraticeSongInfo songInfo)
    {
        MacroMethod.CheckNameCount(songName, songInfo.songName);
        switch (songInfo.condition)
        {
            case 1:
                condition.text = "连击数不少于" + songInfo.conditionNumber;
                break;
            case 2:
                condition.text = "miss数不超过" + songInfo.conditionNumber ;
                break;
            case 3:
                condition.text = "正确率不低于" + songInfo.conditionNumber + "%"; 
                break;
        }
        switch (songInfo.studyMode)
        {
            case 2:
                studyMode.text = "水果模式";
                break;
            case 3:
                studyMode.text = "专业模式";
                break;
            case 4:
                studyMode.text = "进阶模式";
                break;
        }
        speed.text = songInfo.speed.ToString();
        // When CheckSpeedState reports the song's speed as fixed, the speed controls are hidden
        // and the shadow is shown. GameManager.speed is set to the song's speed in both cases.
        bool isSpeedFixed= Singleton<GameManager>.Instance.CheckSpeedState(songInfo.songId);
        if (isSpeedFixed)
        {
            shadow.Show();
            speedInfo.Hide();
           
        }
        else
        {
            shadow.Hide();
            speedInfo.Show();
            // Values of up to two characters get a leading zero: speed 85 shows 085, while speed
            // 120 shows 120.
            if (songInfo.speed.ToString().Length <= 2)
            {
                speedContent.text = "0" + songInfo.speed.ToString();
            }
            else
            {
                speedContent.text = songInfo.speed.ToString();
            }
        }
        Singleton<GameManager>.Instance.speed = songInfo.speed;
    }

    void Start()
    {
        EventTriggerListener.Get(add).onClick = (go) =>
        {
            switch (type)
            {
                case NumberType.one:
                    Singleton<GameManager>.Instance.speed ++;
                    break;
                case NumberType.five:
                    Singleton<GameManager>.Instance.speed += 5;
                    break; 
                case NumberType.ten:
                    Singleton<GameManager>.Instance.speed += 10;
                    break;
            }
            // Upper bound: with step ten, 295 + 10 = 305 is cut back to 300.
            if (Singleton<GameManager>.Instance.speed >= 300)
            {
                Singleton<GameManager>.Instance.speed = 300;
            }
            if (Singleton<GameManager>.Instance.speed.ToString().Length <= 2)
            {
                speedContent.text = "0" + Singleton<GameManager>.Instance.speed.ToString();
            }
            else
            {
                speedContent.text = Singleton<GameManager>.Instance.speed.ToString();
            }
        };
        EventTriggerListener.Get(less).onClick = (go) =>
        {
            switch (type)
            {
                case NumberType.one:
                    Singleton<GameManager>.Instance.speed --;
                    break;
                case NumberType.five:
                    Singleton<GameManager>.Instance.speed -= 5;
                    break; 
                case NumberType.ten:
                    Singleton<GameManager>.Instance.speed -= 10;
                    break;
            } 
            // Lower bound: with step ten, 15 - 10 = 5 is raised to 10, which then shows as 010.
            if (Singleton<GameManager>.Instance.speed <= 10)
            {
                Singleton<GameManager>.Instance.speed = 10;
            }
            if (Singleton<GameManager>.Instance.speed.ToString().Length <= 2)
            {
                speedContent.text = "0" + Singleton<GameManager>.Instance.speed.ToString();
            }
            else
            {
                speedContent.text = Singleton<GameManager>.Instance.speed.ToString();
            }
        };
        EventTriggerListener.Get(sure).onClick = (go) =>
        {
            // This only sends the request and does not close the window; the next step is left to
            // the GameInterface.StartSaveHomework callback.
            MusicGameNet.GetInstance().SavePratice(1, Singleton<GameManager>.Instance.homeworkListInfo.classNumber, GameInterface.GetInstance().StartSaveHomework);
        };
        EventTriggerListener.Get(cancle).onClick = (go) =>
        {
            // With GameInterface.isShua set, the flag is cleared and every window is closed before
            // the song list is reopened; otherwise only this pop-up closes.
            if (GameInterface.GetInstance().isShua)
            {
                GameInterface.GetInstance().isShua = false;
                UIManager.GetInstance().CloseAllWindow();
                OpenUIWindow(WindowName.HomeWorkSongWindow.ToString());
            }
            else
            {
                CloseUIWindow();
            }
        };
    }

    void ShowTips(object[] obj)
    {
        StartCoroutine("ShowTip");
    }

    /// <summary>
    /// The listener ignores switch-offs, so type holds the step of the toggle that was last turned
    /// on.
    /// </summary>
    void SpeedChange(GameObject obj, NumberType speedType)
    {
        obj.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            if (value) type = speedType;
        });
    }

    IEnumerator ShowTip()
    {
        tip.Show();
        yield return new WaitForSeconds(2);
        tip.Hide();
    }

    /// <summary>
    /// Clears the labels until the next OnEnable refills them, and stops the tip coroutine by the
    /// name it was started with.
    /// </summary>
    void OnDisable()
    {
        songName.text = string.Empty;
        condition.text = string.Empty;
        studyMode.text = string.Empty;
        speed.text = string.Empty;
        speedContent.text = string.Empty;
        StopCoroutine("ShowTip");
    }
}
