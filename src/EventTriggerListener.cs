/*
 * Adds per-GameObject callback fields for pointer, selection and drag events on top of Unity's
 * EventTrigger. Get finds or attaches the component and returns it, so SetSize and SetScaleChange
 * can be chained onto it. When scaling is on, each pointer or selection event first plays a short
 * shrink-and-return tween with DOTween and calls its callback only when the tween completes. One
 * isCanClick flag is shared by every event kind, so while any such tween runs, all further events
 * on the object are ignored, drags included.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;
    public VoidDelegate onDown;
    public VoidDelegate onEnter;
    public VoidDelegate onExit;
    public VoidDelegate onUp;
    public VoidDelegate onSelect;
    public VoidDelegate onUpdateSelect;

    public VoidDelegate my_DragEnd;
    public VoidDelegate my_DragBegin;
    public VoidDelegate my_Drag;
    /// <summary>
    /// Defaults to true, so a listener from Get animates every pointer and selection event until
    /// SetScaleChange(false) is called.
    /// </summary>
    private bool isChange=true;//点击按钮是否要放大缩小动画
    /// <summary>
    /// DOScale takes this as an absolute uniform scale, not a factor of the current one: with 0.85,
    /// a button at scale 1 goes to 0.85 and back to 1.
    /// </summary>
    private float size=0.85f;//放大缩小动画的倍数，小于1代表缩小，大于1代表放大
    /// <summary>
    /// Shared by every instance and overwritten by each Get call, so it only holds the most recent
    /// result.
    /// </summary>
    static EventTriggerListener listener;
    /// <summary>
    /// Cleared when a tween starts and set again by the completion handler; handlers that run
    /// without animation leave it untouched.
    /// </summary>
    private bool isCanClick = true;//防止回调的过程中一次点击触发多次，制造触发频率过高bug,加一个防抖功能

    /// <summary>
    /// Reuses the component already on the object, so repeated Get calls return the same listener
    /// and a plain assignment to a delegate replaces the earlier callback.
    /// </summary>
    public static EventTriggerListener Get(GameObject go)
    {
        listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }

        return listener;
    }

    public EventTriggerListener SetSize(float x)
    {
        size = x;
        return this;
    }

    public EventTriggerListener SetScaleChange(bool change)
    {
        isChange = change;
        return this;
    }
   
    //click
    private void OnClick()
    {
        // The handler runs before input is re-enabled, so anything it triggers on this same object
        // is still blocked; input comes back even when the handler throws or was cleared.
        try
        {
            onClick(gameObject);
        }
        finally
        {
            isCanClick = true;
        }
    }
    /// <summary>
    /// Does nothing when onClick is unset or a tween is still running. With isChange, the tween
    /// runs 0.1 s to size and 0.1 s back (two yoyo loops), so the callback fires about 0.2 s after
    /// the click. SetUpdate(true) keeps the tween running while Time.timeScale is 0.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            if (isCanClick)
            {
                if (isChange)
                {
                    isCanClick = false;
                    transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true)
                        .OnComplete(OnClick);
                }
                else
                {
                    onClick(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Completion target for the OnPointerDown tween; the callback runs first and the flag is
    /// released afterwards.
    /// </summary>
    private void OnDown()
    {
        onDown(gameObject);
        isCanClick = true;
    }
    /// <summary>
    /// Follows the same pattern as OnPointerClick. Because the flag is shared, a down tween still
    /// running when the up and click events arrive makes both of them skip their callbacks.
    /// </summary>
    public override void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
        {
            if (isCanClick)
            {
                if (isChange)
                {   
                    isCanClick = false;
                    transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true)
                        .OnComplete(OnDown);
                }
                else
                {
                    onDown(gameObject);
                }
            }   
        }
    }

    private void OnEnter()
    {
        onEnter(gameObject);
        isCanClick = true;
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null)
        {
            if (isCanClick)
            {
                if (isChange)
                {
                    isCanClick = false;
                    transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true)
                        .OnComplete(OnEnter);
                }
                else
                {
                    onEnter(gameObject);
                }
            }   
        }
    }

    private void OnExit()
    {
        onExit(gameObject);
        isCanClick = true;
    }
    public override void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null)
        {
            if (isCanClick)
            {
                if (isChange)
                {
                    isCanClick = false;
                    transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true)
                        .OnComplete(OnExit);
                }
                else
                {
                    onExit(gameObject);
                }
            }   
        }
    }

    private void OnUp()
    {
        onUp(gameObject);
        isCanClick = true;
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            if (isCanClick)
            {
                if (isChange)
                {
                    isCanClick = false;
                    transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true)
                        .OnComplete(OnUp);
                }
                else
                {
                    onUp(gameObject);
                }
            }   
        }
    }

    private void OnSelect()
    {
        onSelect(gameObject);
        isCanClick = true;
    }
    /// <summary>
    /// The parameterless private OnSelect is the overload handed to OnComplete; this override is
    /// the one the event system calls.
    /// </summary>
    public override void OnSelect(BaseEventData eventBaseData)
    {
        if (onSelect != null)
        {
            if (isCanClick)
            {
                if (isChange)
                {
                    isCanClick = false;
                    transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true)
                        .OnComplete(OnSelect);
                }
                else
                {
                    onSelect(gameObject);
                }
            }   
        }
    }

    private void OnUpdateSelect()
    {
        onUpdateSelect(gameObject);
        isCanClick = true;
    }
    /// <summary>
    /// Unity sends this every frame to the selected object, so with scaling on, a new tween starts
    /// as soon as the previous one finishes.
    /// </summary>
    public override void OnUpdateSelected(BaseEventData eventBaseData)
    {
        if (onUpdateSelect != null)
        {
            if (isCanClick)
            {
                if (isChange)
                {
                    isCanClick = false;
                    transform.DOScale(size, 0.1f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).SetUpdate(true)
                        .OnComplete(OnUpdateSelect);
                }
                else
                {
                    onUpdateSelect(gameObject);
                }
            }   
        }
    }

    /// <summary>
    /// Drag callbacks never animate, but they still check the shared flag, so drag events that
    /// arrive during a scale tween are dropped rather than queued.
    /// </summary>
    public override void OnEndDrag(PointerEventData eventData)
    {
        if (my_DragEnd!= null)
        {
            if (isCanClick)
            {
                my_DragEnd(gameObject);
            }
        }
    }
    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (my_DragBegin != null)
        {
            if (isCanClick)
            {
                my_DragBegin(gameObject);
            }
        }
    }
    public override void OnDrag(PointerEventData eventData)
    {
        if (my_Drag != null)
        {
            if (isCanClick)
            {
                my_Drag(gameObject);
            }
        }
    }
}
