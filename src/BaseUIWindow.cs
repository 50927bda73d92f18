/*
 * A MonoBehaviour base for UI windows that shows or hides its game object and, for pop-up windows,
 * sets or cancels a mask through UIMaskManager. Subclasses wire child buttons either through
 * EventTriggerListener or by adding a Button whose click plays a short scale bounce before running
 * the action. Opening a window goes through UIManager by name, and closing passes this class's own
 * type name, cut after the first dot.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// UI窗体基本处理
/// </summary>
public class BaseUIWindow : MonoBehaviour, IMsgReceiver, IMsgSender
{
    /// <summary>
    /// Starts as a fresh UIType so the checks in Visible, Hiding and ReVisible have an object to
    /// read before CurrentUIType is assigned.
    /// </summary>
    private UIType currentUIType = new UIType();
    public UIType CurrentUIType
    {
        get
        {
            return currentUIType;
        }

        set
        {
            currentUIType = value;
        }
    }

    /// <summary>
    /// 显示window
    /// </summary>
    public virtual void Visible()
    {
        gameObject.SetActive(true);
        // Only PopUp windows touch the mask; other window types just toggle their active state.
        if (currentUIType.uiWindowType == UIWindowType.PopUp)
        {
            UIMaskManager.GetInstance().SetMaskWindow(gameObject, CurrentUIType.uiFormLucencyType);
        }
    }

    /// <summary>
    /// 隐藏window
    /// </summary>
    public virtual void Hiding()
    {
        gameObject.SetActive(false);
        if (currentUIType.uiWindowType == UIWindowType.PopUp)
        {
            // The cancel call passes no reference to this window.
            UIMaskManager.GetInstance().CancelMaskWindow();
        }
    }

    /// <summary>
    /// 重新显示
    /// </summary>
    public virtual void ReVisible()
    {
        // Same steps as Visible, kept as a separate virtual hook a subclass can override on its
        // own.
        gameObject.SetActive(true);
        if (currentUIType.uiWindowType == UIWindowType.PopUp)
        {
            UIMaskManager.GetInstance().SetMaskWindow(gameObject, CurrentUIType.uiFormLucencyType);
        }
    }

    /// <summary>
    /// 冻结窗口
    /// </summary>
    public virtual void Freeze()
    {
        // Keeps the window active and leaves the mask untouched; this base adds no input blocking.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 重置窗口状态
    /// </summary>
    public virtual void ResetWindow()
    {
    }

    /// <summary>
    /// 按钮动画
    /// </summary>
    /// <param name="buttonName"></param>
    /// <param name="isChange">按钮大小</param>
    protected void RegisterEventClick(string buttonName, EventTriggerListener.VoidDelegate delHandle, bool isChange = true)
    {
        // Looks up a descendant by name; the handler is assigned to onClick, so it replaces any
        // handler set earlier on that listener.
        GameObject goButton = UnityHelper.FindChildNode(gameObject, buttonName).gameObject;
        if (goButton != null)
        {
            EventTriggerListener.Get(goButton).SetScaleChange(isChange).onClick = delHandle;
        }
    }

    /// <summary>
    /// 按钮动画
    /// </summary>
    /// <param name="goButton"></param>
    /// <param name="isChange">按钮大小</param>
    protected void RegisterEventClick(GameObject goButton, EventTriggerListener.VoidDelegate delHandle, bool isChange = true)
    {
        if (goButton != null)
        {
            EventTriggerListener.Get(goButton).SetScaleChange(isChange).onClick = delHandle;
        }
    }
    
    /// <summary>
    /// 按钮动画
    /// </summary>
    /// <param name="buttonName"></param>
    /// <param name="action"></param>
    protected void RegisterButtonClick(string buttonName, System.Action action,bool isChange=true)
    {
        GameObject goButton = UnityHelper.FindChildNode(gameObject, buttonName).gameObject;
        if (goButton != null)
        {
            // A new Button is added on every call, so registering the same object twice gives two
            // Buttons that each run the action.
            Button button = goButton.AddComponent<Button>();

            button.onClick.AddListener(() =>
            {
                // With isChange false the action runs at once, with no bounce.
                if (isChange)
                {
                    // DOScale goes to 0.85 over 0.1 s and the two Yoyo loops return it to the
                    // starting scale, 0.2 s in all, before the action runs; SetUpdate(true) uses
                    // unscaled time, so the bounce still plays while Time.timeScale is 0.
                    goButton.transform.DOScale(0.85f, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo)
                        .OnComplete(() => { action.Invoke(); }).SetUpdate(true);
                }
                else
                {
                    action.Invoke();
                }
            });
        }
    }

    /// <summary>
    /// 按钮动画
    /// </summary>
    /// <param name="goButton"></param>
    /// <param name="action"></param>
    protected void RegisterButtonClick(GameObject goButton, System.Action action,bool isChange=true)
    {
        if (goButton != null)
        {
            Button button = goButton.AddComponent<Button>();

            button.onClick.AddListener(() =>
            {
                if (isChange)
                {
                    goButton.transform.DOScale(0.85f, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo)
                        .OnComplete(() => { action.Invoke(); }).SetUpdate(true);
                }
                else
                {
                    action.Invoke();
                }
            });
        }
    }
    
    /// <summary>
    /// 打开UI窗体
    /// </summary>
    /// <param name="uiFormName">UI窗体名称</param>
    protected void OpenUIWindow(string uiFormName)
    {
        UIManager.GetInstance().ShowUIWindow(uiFormName);
    }

    /// <summary>
    /// 关闭UI窗体
    /// </summary>
    protected void CloseUIWindow()
    {
        string strUIWindowName = string.Empty;
        int intPosition = -1;
        //反射 使用到了反射机制
        strUIWindowName = this.GetType().ToString();
        // Type.ToString includes the namespace, so "Ns.ShopWindow" becomes "ShopWindow",
        // "A.B.ShopWindow" becomes "B.ShopWindow", and a type with no namespace passes through
        // unchanged.
        intPosition = strUIWindowName.IndexOf('.');
        if (intPosition != -1)
        {
            strUIWindowName = strUIWindowName.Substring(intPosition + 1);
        }

        UIManager.GetInstance().CloseUIWindows(strUIWindowName);
    }
}
