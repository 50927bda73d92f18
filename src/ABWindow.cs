/*
 * Lets the player type an A/B bar range on an on-screen digit pad, then start or leave section
 * practice. Digits go to the field that isStart selects and are written straight into
 * ResPath.ABStart or ResPath.ABEnd. They are checked against the bar count shown in canEnd, and
 * the last digit is rolled back when out of range. The start button checks both fields before
 * calling GameInterface.ABSongThing. ClearData, reached from the exit confirmation or the
 * "ClearData" event, resets the shared values. Handlers are wired once in Start, while OnEnable
 * resets the selection on each show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ABWindow : BaseUIWindow
{
    private Text canEnd;
    private Text startNumber;
    private Text endNumber;
    private GameObject number;
    private GameObject btn_clear;
    private GameObject btn_again;
    private GameObject btn_start;
    private GameObject btn_end;
    private GameObject btn_close;
    private GameObject startNumberBg;
    private GameObject endNumberBg;
    private GameObject startOnBg;
    private GameObject endOnBg;
    private GameObject tipnumber;
    private GameObject tipInput;
    private GameObject tipExit;
    private GameObject btn_sure;
    private GameObject btn_cancle;
    private Image tip;

    /// <summary>
    /// Maps each digit key under Number to the value parsed from its object name; filled once by
    /// NumberClick.
    /// </summary>
    private Dictionary<GameObject, int> numDic = new Dictionary<GameObject, int>();
    /// <summary>
    /// True when typed digits go to the start field, false when they go to the end field.
    /// </summary>
    private bool isStart=true;

    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.Scene = EGameScene.Game;

        // Lets other code trigger ClearData by sending the "ClearData" event to this window.
        MsgDispatcher.RegisterEvent(this, WindowName.ABWindow.ToString(), "ClearData", this.PubClearData);
        canEnd= transform.Find("CanChoose/endBG/end").GetComponent<Text>();
         startNumber =transform.Find("InputNumber/Start/startNumber").GetComponent<Text>();
        endNumber = transform.Find("InputNumber/End/endNumber").GetComponent<Text>();
        startNumberBg=transform.Find("InputNumber/Start").gameObject;
        endNumberBg=transform.Find("InputNumber/End").gameObject;
        startOnBg = startNumberBg.transform.Find("on").gameObject;
        endOnBg = endNumberBg.transform.Find("on").gameObject;
        btn_again = transform.Find("btn_again").gameObject;
        btn_clear= transform.Find("btn_clear").gameObject;
        btn_start= transform.Find("btn_start").gameObject;
        btn_end= transform.Find("btn_end").gameObject;
        btn_close= transform.Find("btn_close").gameObject;
        number = transform.Find("Number").gameObject;
        tipnumber = transform.Find("Tip").gameObject;
        tipInput=transform.Find("Tip/InputTip").gameObject;
        tip= tipInput.transform.Find("tip").GetComponent<Image>();
        tipExit = transform.Find("Tip/ExitTip").gameObject;
        btn_sure=tipExit.transform.Find("sure").gameObject;
        btn_cancle = tipExit.transform.Find("cancle").gameObject;
    }

    void OnEnable()
    {
        // The number of bars in the analysed score becomes the upper bound CheckNumber uses for
        // both fields.
        canEnd.text = Singleton<MusicScoreAnalysis>.Instance.barMidiInfoList.Count.ToString();
        transform.SetSiblingIndex(50);
        // Each time the window shows, input goes back to the start field with its highlight on.
        isStart = true;
        startOnBg.Show();
        endOnBg.Hide();
        tipnumber.Hide();
    }

    // Use this for initialization
    void Start()
    {
        // Handlers are attached in Start rather than OnEnable, so they are registered only once
        // for the component's lifetime.
        EventTriggerListener.Get(startNumberBg).SetScaleChange(false).onClick = (go) =>
        {
            isStart = true;
            startOnBg.Show();
            endOnBg.Hide();
        };
        EventTriggerListener.Get(endNumberBg).SetScaleChange(false).onClick = (go) =>
        {
            isStart = false;
            startOnBg.Hide();
            endOnBg.Show();
        };
        NumberClick();
        NumberClear();
        EventTriggerListener.Get(btn_again).onClick = (go) =>
          {
              // Clears only the displayed text; ResPath.ABStart and ResPath.ABEnd keep their
              // values until a digit is typed or ClearData runs.
              startNumber.text = string.Empty;
              endNumber.text = string.Empty;
          };
        EventTriggerListener.Get(btn_close).onClick = (go) =>
        {
                // Resumes MIDI playback if it was paused, then closes the window.
                if (AboutMidi.Midi_State == EMidiState.Pause)
            {
                GameInterface.GetInstance(null).ContunieMidi();
            }
            CloseUIWindow();
        };
        // Opens the exit confirmation by showing the tip container with the input tip hidden; sure
        // calls ClearData and cancel only hides the container.
        EventTriggerListener.Get(btn_end).onClick = (go) =>
        {
            tipnumber.Show();
            tipInput.Hide();
            tipExit.Show();
        };
        EventTriggerListener.Get(btn_sure).onClick = (go) =>
        {
            ClearData();
        };

        EventTriggerListener.Get(btn_cancle).onClick = (go) =>
        {
            tipnumber.Hide();
        };
        StartABPractice();
    }

    /// <summary>
    /// Accepts input from 1 to max inclusive; otherwise it shows the sprite loaded from "Image/"
    /// plus name and runs the rollback action. Both strings must parse as integers or int.Parse
    /// throws.
    /// </summary>
    void CheckNumber(string input,string max,string name,Action action=null)
    {
        if (int.Parse(input) > int.Parse(max)||int.Parse(input)<1)
        {
            tip.sprite=Resources.Load<Sprite>("Image/"+ name);
            ShowTip();
            if (action != null)
                action();
        }
    }

   void   PubClearData(params object[] obj)
    {
        ClearData();
    }


   /// <summary>
   /// Logged-in players leave through the ABDanPractice network call; others go straight back to
   /// the window named by ChooseWindowName. Either way the shared range and lastTime are zeroed and
   /// isAB is cleared.
   /// </summary>
   void ClearData()
    {
        if (Singleton<GameManager>.Instance.isLogin)
        {
            MusicGameNet.GetInstance(null).ABDanPractice(GameInterface.GetInstance(null).ABDanServer);
        }
        else
        {
            UIManager.GetInstance().CloseAllWindow();
            UIManager.GetInstance().ShowUIWindow(Singleton<GameManager>.Instance.ChooseWindowName.ToString());
        }
        Singleton<GameManager>.Instance.isAB = false;
        ResPath.ABStart = 0;
        ResPath.ABEnd = 0;
        ResPath.lastTime = 0;
        startNumber.text = string.Empty;
        endNumber.text = string.Empty;
    }

    /// <summary>
    /// Shows the input tip with its sprite at native size and hides the whole tip container after
    /// 1.5 seconds; callers set tip.sprite first.
    /// </summary>
    void ShowTip()
    {
        tipnumber.Show();
        tipExit.Hide();
        tipInput.Show();
        tip.SetNativeSize();
        GameInterface.GetInstance(null).DelayDo(() => {
            tipnumber.Hide();
        }, 1.5f);
    }


    /// <summary>
    /// Every child of Number must be named by an integer, which becomes the digit that key appends.
    /// </summary>
    void NumberClick()
    {
        for (int i = 0; i < number.transform.childCount; i++)
        {
           GameObject key= number.transform.GetChild(i).gameObject;
           numDic.Add(key,int.Parse(number.transform.GetChild(i).name));
             EventTriggerListener.Get(key).onClick = (go) =>
            {
                int num;
                numDic.TryGetValue(key,out num);
                if(isStart)
                {
                       // The digit is appended and ResPath.ABStart updated before the check, so
                       // the rollback must restore it. Example with canEnd 40: "4" plus 5 gives
                       // 45, which exceeds 40, so the text drops back to "4" and ABStart to 4. A
                       // leading 0 gives 0, below 1, so the text becomes empty and ABStart becomes
                       // 0.
                       startNumber.text +=num;
                       ResPath.ABStart = int.Parse(startNumber.text);
                       CheckNumber(startNumber.text, canEnd.text,"ABDan/inputOut",()=> {
                       startNumber.text = startNumber.text.Substring(0, startNumber.text.Length - 1);
                       int value = 0;
                       int.TryParse(startNumber.text, out value);
                       ResPath.ABStart = value;
                   }); 
                }
                else
                {
                    // Same append, check and rollback as the start field, applied to the end field
                    // and ResPath.ABEnd.
                    endNumber.text += num;
                    ResPath.ABEnd = int.Parse(endNumber.text);
                    CheckNumber(endNumber.text,canEnd.text,"ABDan/inputOut",()=> { 
                    endNumber.text = endNumber.text.Substring(0, endNumber.text.Length - 1);
                    int value = 0;
                    int.TryParse(endNumber.text, out value);
                    ResPath.ABEnd = value;
                });
                }
            };
        }
    }

    /// <summary>
    /// Backspace for the selected field. ResPath is updated only when the remaining text parses, so
    /// deleting the last digit empties the field but keeps the stored value.
    /// </summary>
    void NumberClear()
    {
       EventTriggerListener.Get(btn_clear).onClick = (go) =>
       {
           if (isStart)
             {
                 if (startNumber.text.Length >= 1)
                 {
                     string text = startNumber.text;
                     text = text.Remove(text.Length - 1);
                     startNumber.text = text;
                     int value = 0;
                     if (int.TryParse(text, out value))
                     {
                         ResPath.ABStart = value;
                     }
                 }
             }
             else
             {
                 if (endNumber.text.Length >= 1)
                 {
                     string text = endNumber.text;
                     text = text.Remove(text.Length - 1);
                     endNumber.text = text;
                     int value = 0;
                     if (int.TryParse(text, out value))
                     {
                         ResPath.ABEnd = value;
                     }
                 }
             }
       };
    }


   private void StartABPractice()
    {

        // Bound to onUp rather than onClick. Checks run in order: empty start, empty end, then
        // start greater than end (start 5 and end 3 shows inputAgain). Equal values pass.
        EventTriggerListener.Get(btn_start).onUp = (go) =>
        {
            if(startNumber.text==string.Empty)
            {
                tip.sprite = Resources.Load<Sprite>("Image/ABDan/inputStart");
                     ShowTip();
            }
            else if(endNumber.text==string.Empty)
            {
                tip.sprite = Resources.Load<Sprite>("Image/ABDan/inputEnd");
                ShowTip();
            }
            else if(int.Parse(startNumber.text)>int.Parse(endNumber.text))
            {
                tip.sprite = Resources.Load<Sprite>("Image/ABDan/inputAgain");
                ShowTip();
            }
            else
                {
                // Both values are already in ResPath.ABStart and ResPath.ABEnd when practice
                // starts here.
                GameInterface.GetInstance(null).ABSongThing();
                }
        };
    }

}
