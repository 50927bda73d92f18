/*
 * Brief pop-up that shows a collect-tip sprite at an offset chosen by the window that opened it,
 * then closes itself after about one second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectTipWindow : BaseUIWindow {
    float time;
    /// <summary>
    /// Offsets keyed by the opening window. OnEnable indexes this with
    /// GameManager.ChooseWindowName, so a name missing from these four entries throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<WindowName, Vector3> tipPos = new Dictionary<WindowName, Vector3>();

    // Use this for initialization
    void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.Normal;
        CurrentUIType.uiFormLucencyType = UIWindowLucenyType.Pentrate;
        tipPos.Add(WindowName.MagicLibraryWindow, new Vector3(150, 30, 0));
        tipPos.Add(WindowName.SearchWindow, new Vector3(-200, -35, 0));
        tipPos.Add(WindowName.GradeTestWindow, new Vector3(40, 0, 0));
        tipPos.Add(WindowName.CourseWindow, new Vector3(-150, 20, 0));
         }

    void OnEnable()
    {
        transform.localPosition = tipPos[Singleton<GameManager>.Instance.ChooseWindowName];
        transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/CollectTip/" + Singleton<GameManager>.Instance.collectTip.ToString());
        transform.GetComponent<Image>().SetNativeSize();
    }

    // Update is called once per frame
    void Update () {
        // Unscaled time keeps the countdown running even when Time.timeScale is 0.
        time += Time.unscaledDeltaTime;
        if (time > 1f)
        {
            CloseUIWindow();
        }
    }

    void OnDisable()
    {
        // Resets the timer so the next showing again lasts the full second.
        time = 0;
    }
}
