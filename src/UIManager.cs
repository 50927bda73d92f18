using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads, shows and hides the windows. Each window is loaded once from its Resources path, placed
/// under the canvas tagged "_TagCanvas" in the node for its type (Normal, Fixed, PopUp) and kept
/// for the app's lifetime: nothing detaches the windows' message handlers, so they are never
/// destroyed. A window counts as open while its GameObject is active.
/// Show modes: Normal shows the window on top (nothing happens if it is open already);
/// HideOther first hides every other open window, pop-ups included, Fixed ones excepted, and
/// remembers them (not-jump windows left out); ReverseChange freezes the previous ReverseChange
/// window and shows it again when this one closes.
/// </summary>
public class UIManager : MonoBehaviour
{
    private static UIManager instance;
    /// <summary>
    /// Name to Resources path. Static and filled once, because WindowManager.InitWindowInfo throws
    /// on a second call.
    /// </summary>
    private static Dictionary<string, string> windowPaths;
    private Dictionary<string, BaseUIWindow> allWindows = new Dictionary<string, BaseUIWindow>();
    /// <summary>
    /// For each HideOther window: the windows it hid when it was shown (not-jump windows left out).
    /// </summary>
    private Dictionary<string, List<BaseUIWindow>> hiddenBy = new Dictionary<string, List<BaseUIWindow>>();
    private List<BaseUIWindow> reverseStack = new List<BaseUIWindow>();
    private Transform normalNode, fixedNode, popUpNode;
    /// <summary>
    /// Counts show and close-all calls; a pending bring-back is dropped when this changed.
    /// </summary>
    private int showCount;

    public static UIManager GetInstance()
    {
        if (instance == null)
        {
            GameObject canvas = GameObject.FindGameObjectWithTag("_TagCanvas");
            // Kept across scenes: LoadingWindow loads the game scene and goes on showing windows.
            DontDestroyOnLoad(canvas.transform.root.gameObject);
            instance = canvas.AddComponent<UIManager>();
            instance.normalNode = instance.GetNode("Normal");
            instance.fixedNode = instance.GetNode("Fixed");
            instance.popUpNode = instance.GetNode("PopUp");
        }
        return instance;
    }

    private Transform GetNode(string nodeName)
    {
        Transform node = transform.Find(nodeName);
        if (node == null)
        {
            RectTransform rect = new GameObject(nodeName).AddComponent<RectTransform>();
            rect.SetParent(transform, false);
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            node = rect;
        }
        return node;
    }

    /// <summary>
    /// Loads the window on first use, then shows it by its show mode. Synchronous: the window's
    /// Awake has run (and registered its messages) when this returns.
    /// </summary>
    public void ShowUIWindow(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        showCount++;
        // Taken before loading, so windows that the new window opens from its Awake stay open.
        List<BaseUIWindow> others = new List<BaseUIWindow>();
        foreach (BaseUIWindow w in allWindows.Values)
        {
            if (w.gameObject.activeSelf && w.CurrentUIType.uiWindowType != UIWindowType.Fixed)
            {
                others.Add(w);
            }
        }
        BaseUIWindow window;
        bool isNew = !allWindows.TryGetValue(name, out window);
        if (isNew && (window = LoadWindow(name)) == null)
        {
            return;
        }
        others.Remove(window);
        bool wasShown = !isNew && window.gameObject.activeSelf;
        switch (window.CurrentUIType.uiWindowShowMode)
        {
            case UIWindowShowMode.HideOther:
                foreach (BaseUIWindow w in others)
                {
                    w.Hiding();
                }
                reverseStack.Clear();
                if (!wasShown)
                {
                    hiddenBy[name] = others.FindAll(w => !WindowManager.Instance.dicNotJumpWindow.ContainsKey(w.name));
                }
                break;
            case UIWindowShowMode.ReverseChange:
                if (wasShown)
                {
                    return;
                }
                if (reverseStack.Count > 0)
                {
                    reverseStack[reverseStack.Count - 1].Freeze();
                }
                reverseStack.Remove(window);
                reverseStack.Add(window);
                break;
            default:
                if (wasShown)
                {
                    return;
                }
                break;
        }
        if (!wasShown)
        {
            window.transform.SetAsLastSibling();
            window.Visible();
            // Raised again after its OnEnable: a Normal window opened there (LoginWindow's
            // BeginAnimationWindow backdrop) stays under it. Pop-ups opened there stay on top.
            if (window.CurrentUIType.uiWindowType == UIWindowType.Normal)
            {
                window.transform.SetAsLastSibling();
            }
        }
    }

    private BaseUIWindow LoadWindow(string name)
    {
        if (windowPaths == null)
        {
            windowPaths = WindowManager.Instance.InitWindowInfo();
        }
        string path;
        GameObject prefab = windowPaths.TryGetValue(name, out path) ? Resources.Load<GameObject>(path) : null;
        if (prefab == null)
        {
            Debug.LogError("UIManager: no window prefab for " + name);
            return null;
        }
        GameObject go = Instantiate(prefab, normalNode);
        go.name = name;
        // Runs Awake now if the prefab was saved inactive, so CurrentUIType is set below.
        go.SetActive(true);
        BaseUIWindow window = go.GetComponent<BaseUIWindow>();
        if (window == null)
        {
            Debug.LogError("UIManager: " + name + " has no BaseUIWindow");
            return null;
        }
        allWindows[name] = window;
        if (window.CurrentUIType.uiWindowType == UIWindowType.Fixed)
        {
            go.transform.SetParent(fixedNode, false);
        }
        else if (window.CurrentUIType.uiWindowType == UIWindowType.PopUp)
        {
            go.transform.SetParent(popUpNode, false);
        }
        return window;
    }

    /// <summary>
    /// Hides an open window; does nothing for a window not loaded or not open. A closed
    /// ReverseChange window shows the one below it again. A closed HideOther window brings back
    /// what it hid at the end of the frame, but only when that would otherwise leave no Normal
    /// window open and no window was shown since: callers mostly close a window and open the next
    /// one (in either order) in the same handler, and then nothing comes back.
    /// </summary>
    public void CloseUIWindows(string name)
    {
        BaseUIWindow window;
        if (string.IsNullOrEmpty(name) || !allWindows.TryGetValue(name, out window) || !window.gameObject.activeSelf)
        {
            return;
        }
        window.Hiding();
        int index = reverseStack.IndexOf(window);
        if (index >= 0)
        {
            reverseStack.RemoveAt(index);
            if (index > 0 && index == reverseStack.Count)
            {
                reverseStack[index - 1].ReVisible();
            }
        }
        List<BaseUIWindow> hidden;
        if (hiddenBy.TryGetValue(name, out hidden))
        {
            hiddenBy.Remove(name);
            StartCoroutine(BringBack(hidden, showCount));
        }
    }

    private IEnumerator BringBack(List<BaseUIWindow> hidden, int count)
    {
        yield return new WaitForEndOfFrame();
        if (count != showCount)
        {
            yield break;
        }
        foreach (BaseUIWindow w in allWindows.Values)
        {
            if (w.gameObject.activeSelf && w.CurrentUIType.uiWindowType == UIWindowType.Normal)
            {
                yield break;
            }
        }
        foreach (BaseUIWindow w in hidden)
        {
            if (w != null && !w.gameObject.activeSelf)
            {
                w.transform.SetAsLastSibling();
                w.ReVisible();
            }
        }
    }

    /// <summary>
    /// Hides every open window and forgets what to bring back; callers open a window right after.
    /// </summary>
    public void CloseAllWindow()
    {
        showCount++;
        foreach (BaseUIWindow w in new List<BaseUIWindow>(allWindows.Values))
        {
            if (w.gameObject.activeSelf)
            {
                w.Hiding();
            }
        }
        hiddenBy.Clear();
        reverseStack.Clear();
        UIMaskManager.GetInstance().CancelMaskWindow();
    }

    /// <summary>
    /// The loaded window, shown or hidden; null if it was never loaded.
    /// </summary>
    public BaseUIWindow GetWindowByName(string name)
    {
        BaseUIWindow window;
        allWindows.TryGetValue(name, out window);
        return window;
    }

    /// <summary>
    /// True while the window is open.
    /// </summary>
    public bool IsLoadWindow(string name)
    {
        BaseUIWindow window = GetWindowByName(name);
        return window != null && window.gameObject.activeSelf;
    }

    public bool WindowIsShow(string name)
    {
        return IsLoadWindow(name);
    }

    /// <summary>
    /// ResetWindow on every loaded window.
    /// </summary>
    public void ResetAllWindow()
    {
        foreach (BaseUIWindow w in new List<BaseUIWindow>(allWindows.Values))
        {
            w.ResetWindow();
        }
    }
}
