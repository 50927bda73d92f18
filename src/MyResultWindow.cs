/*
 * Results menu that hides other windows when shown. Its four buttons route through UIManager to
 * the result list, study record, certificate and main windows. Awake moves the back button by
 * pos1080 on ratio1080 screens, and Start registers the clicks.
 */
using UnityEngine;

public class MyResultWindow : BaseUIWindow
{
    private GameObject btn_result, btn_certificate, btn_record, btn_back;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        btn_back = transform.Find("Btn_Back").gameObject;

        // The shift happens in Awake, which runs once per object, so the button is not moved again
        // when the window is reopened.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            btn_back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    private void Start()
    {
        ReportCard();
        StudyRecord();
        MyCertificate();
        BackButton();
    }

    private void ReportCard()
    {
        RegisterEventClick("Btn_Result", delegate {
            
            UIManager.GetInstance().ShowUIWindow(WindowName.ResultListWindow.ToString());
        }, true);
    }
    private void StudyRecord()
    {
        RegisterEventClick("Btn_Record", delegate
        {
            UIManager.GetInstance().ShowUIWindow(WindowName.StudyRecordWindow.ToString());
        }, true);
    }
    private void MyCertificate()
    {
        RegisterEventClick("Btn_Certificate", delegate
        {
            UIManager.GetInstance().ShowUIWindow(WindowName.CertificateWindow.ToString());
        }, true);
    }

    private void BackButton()
    {
        RegisterEventClick("Btn_Back", delegate
        {
            UIManager.GetInstance().ShowUIWindow(WindowName.MainWindow.ToString());
        }, false);
    }
}
