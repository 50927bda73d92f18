/*
 * Shows the A/B section range held in ResPath.ABStart and ResPath.ABEnd, plus a three-second
 * countdown panel. Awake caches the child Text fields once. OnEnable fills them and starts the
 * ShowTimer coroutine. OnDisable blanks them so old numbers do not show on the next enable. In
 * ProMode only the countdown panel appears; otherwise the range panel stays visible after the
 * countdown hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ABShowInfoWindow : BaseUIWindow {


    private GameObject showInfo;
    private GameObject tipInfo;
    private Text startNumber;
    private Text endNumber;
    private Text tipStart;
    private Text tipEnd;
    private Text  tipNumber;
    private int secondsLeft=0;
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.Scene = EGameScene.Game;
        showInfo = transform.Find("ShowInfo").gameObject;
        tipInfo = transform.Find("TipInfo").gameObject;
        startNumber = showInfo.transform.Find("startNumber").GetComponent<Text>();
        endNumber = showInfo.transform.Find("endNumber").GetComponent<Text>();
        tipStart = tipInfo.transform.Find("start").GetComponent<Text>();
        tipEnd =tipInfo. transform.Find("end").GetComponent<Text>();
        tipNumber = tipInfo.transform.Find("tip").GetComponent<Text>();
    }


    void OnEnable()
    {
        // Reset on every enable so the countdown restarts from 3 each time the window is shown.
        secondsLeft = 3;
        if (Singleton<MusicGameManager>.Instance.MGMode == EGameMode.ProMode)
        {
            showInfo.Hide();
            tipInfo.Show();
        }
        else
        {
            tipInfo.Show();
            showInfo.Show();
        }
        startNumber.text = ResPath.ABStart.ToString();
        endNumber.text = ResPath.ABEnd.ToString();
        tipStart.text = ResPath.ABStart.ToString();
        tipEnd.text = ResPath.ABEnd.ToString();
        StartCoroutine("ShowTimer");
    }

    /// <summary>
    /// Displays 3, 2 and 1 for one second each, then hides the countdown panel once secondsLeft
    /// reaches 0.
    /// </summary>
    IEnumerator ShowTimer()
    {
        while (secondsLeft>0)
        {
            tipNumber.text = secondsLeft.ToString();
            yield return new WaitForSeconds(1);
            secondsLeft--;
            if(secondsLeft<=0)
            {
                tipInfo.Hide();
                StopCoroutine("ShowTimer");
            }
        }
    }



    void OnDisable()
    {
        startNumber.text = string.Empty;
        endNumber.text = string.Empty;
        tipStart.text=string.Empty;
        tipEnd.text = string.Empty;
        tipNumber.text = string.Empty;
    }
}
