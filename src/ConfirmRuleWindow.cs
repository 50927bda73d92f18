/*
 * Shows the rules window, whose only action is the back button. It sets the scrollbar value to 1,
 * so every opening starts at that position, then opens the confirm window. On 1080-ratio screens
 * the button is moved by pos1080.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmRuleWindow : BaseUIWindow
{
    private GameObject btn_back;
    private GameObject scrollbar;
    private GameObject window;
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        btn_back = transform.Find("Btn_Back").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        EventTriggerListener.Get(btn_back).SetScaleChange(false).onClick = go =>
        {
            scrollbar.GetComponent<Scrollbar>().value = 1f;
            OpenUIWindow(WindowName.ConfirmWindow.ToString());
        };
        if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            btn_back.transform.localPosition -= WindowManager.Instance.pos1080;
        }
    }
}
