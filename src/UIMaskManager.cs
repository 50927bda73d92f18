using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One raycast-blocking panel placed just under the pop-up window shown last, so nothing behind
/// the pop-up can be clicked. Lucency is clear, Translucence and ImPenetrable are darker;
/// Pentrate pop-ups get no mask.
/// </summary>
public class UIMaskManager
{
    private static UIMaskManager instance;
    private GameObject mask;
    private Image maskImage;

    public static UIMaskManager GetInstance()
    {
        if (instance == null)
        {
            instance = new UIMaskManager();
        }
        return instance;
    }

    public void SetMaskWindow(GameObject popUp, UIWindowLucenyType lucency)
    {
        if (lucency == UIWindowLucenyType.Pentrate)
        {
            return;
        }
        if (mask == null)
        {
            mask = new GameObject("UIMask");
            mask.AddComponent<RectTransform>();
            // An Image is a raycast target by default, so the panel blocks clicks.
            maskImage = mask.AddComponent<Image>();
        }
        RectTransform rect = mask.GetComponent<RectTransform>();
        rect.SetParent(popUp.transform.parent, false);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        rect.anchoredPosition = Vector2.zero;
        float alpha = lucency == UIWindowLucenyType.Lucency ? 0f : lucency == UIWindowLucenyType.Translucence ? 0.5f : 0.8f;
        maskImage.color = new Color(0, 0, 0, alpha);
        mask.SetActive(true);
        rect.SetAsLastSibling();
        popUp.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Removes the mask; if another masked pop-up is still open beside it, the mask moves under
    /// the topmost of them.
    /// </summary>
    public void CancelMaskWindow()
    {
        if (mask == null)
        {
            return;
        }
        mask.SetActive(false);
        Transform parent = mask.transform.parent;
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Transform child = parent.GetChild(i);
            BaseUIWindow window = child == mask.transform ? null : child.GetComponent<BaseUIWindow>();
            if (window != null && child.gameObject.activeSelf && window.CurrentUIType.uiWindowType == UIWindowType.PopUp
                && window.CurrentUIType.uiFormLucencyType != UIWindowLucenyType.Pentrate)
            {
                SetMaskWindow(child.gameObject, window.CurrentUIType.uiFormLucencyType);
                return;
            }
        }
    }
}
