/*
 * Popup that shows a tip image chosen from GameManager.tempCourseId. It closes itself when the
 * sure button is released.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LessonTipWindow : BaseUIWindow
{

    private Image tip;
    private GameObject btn_sure;
    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        tip = transform.Find("Tip").GetComponent<Image>();
        btn_sure = transform.Find("Btn_Sure").gameObject;
        EventTriggerListener.Get(btn_sure).onUp = delegate
        {
            CloseUIWindow();
        };
    }
    private void OnEnable()
    {

        // The sprite is reloaded on each enable. SetNativeSize then resizes the image to the
        // sprite just loaded.
        if (Singleton<GameManager>.Instance.tempCourseId == 144)
        {
            tip.sprite = Resources.Load<Sprite>("Image/funk");
        }
        else
        {
            tip.sprite = Resources.Load<Sprite>("Image/funk1");
        }
        tip.SetNativeSize();
    }
}
