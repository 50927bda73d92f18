/*
 * Loading popup with a spinning icon that closes itself after 15 seconds of unscaled time. A
 * "ResetTime" message restarts that countdown.
 */
using UnityEngine;
using DG.Tweening;

public class LoadDataTipWindow : BaseUIWindow
{
    private GameObject loadPic;
    private DG.Tweening.Tweener spinTween;

    private float closeTime = 15;
    private void Awake()
    {
        CurrentUIType.uiWindowType = UIWindowType.PopUp;
        loadPic = transform.Find("loadPic").gameObject;
        MsgDispatcher.RegisterEvent(this, WindowName.LoadDataTipWindow, "ResetTime", ResetTime);
    }
    private void OnEnable()
    {
        closeTime = 15;
        // Two full turns every 1.5 seconds, looping forever and ignoring Time.timeScale. OnDisable
        // kills it.
        spinTween = loadPic.transform.DORotate(new Vector3(0, 0, -720), 1.5f).SetEase(Ease.Linear).SetLoops(-1).SetUpdate(true);

    }

    public void ResetTime(object[] obj)
    {
        closeTime = 15;
    }

    private void Update()
    {
        // Unscaled time keeps the countdown running while Time.timeScale is zero.
        closeTime -= Time.unscaledDeltaTime;
        if (closeTime < 0)
        {
            UIManager.GetInstance().CloseUIWindows(WindowName.LoadDataTipWindow.ToString());
        }
    }

    private void OnDisable()
    {

        loadPic.transform.localRotation = new Quaternion(0, 0, 0, 0);  //重置角度
        if (spinTween != null)
        {
            spinTween.Kill();
        }
    }

}
