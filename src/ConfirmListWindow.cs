using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A challenge list opened from ConfirmWindow (prizes, records): rows from the server, ten a page.
/// </summary>
public abstract class ConfirmListWindow : BaseUIWindow
{
    protected GameObject grid;
    private GameObject scrollbar;
    private int page;
    private int sumPage;
    private bool isLoading;

    /// <summary>
    /// Asks the server for one page; the reply goes to OnPage.
    /// </summary>
    protected abstract void Request(int page);

    /// <summary>
    /// Adds the rows of one page's reply.
    /// </summary>
    protected abstract void AddRows(JsonData data);

    protected void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        grid = transform.Find("Window/grid").gameObject;
        scrollbar = transform.Find("Scrollbar").gameObject;
        RegisterButtonClick("Back", () => OpenUIWindow(WindowName.ConfirmWindow.ToString()));
        // Dragging the list to its bottom loads the next page while pages remain, once the reply
        // for the page asked for last is in.
        EventTriggerListener.Get(transform.Find("Window").gameObject).SetScaleChange(false).my_DragEnd = go =>
        {
            if (scrollbar.GetComponent<Scrollbar>().value == 0 && page <= sumPage && !isLoading)
            {
                isLoading = true;
                Request(page);
            }
        };
        if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            transform.Find("Back").localPosition -= WindowManager.Instance.pos1080;
        }
    }

    protected void OnEnable()
    {
        // Rows are cleared here rather than on hide, so a reply that came in after the window
        // closed does not stay in the list.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
        page = 1;
        sumPage = 1;
        scrollbar.GetComponent<Scrollbar>().value = 1;
        isLoading = true;
        Request(page);
    }

    protected void OnPage(JsonData data)
    {
        isLoading = false;
        if (data["code"].ToString() == "200" && data["message"].ToString() == "success")
        {
            sumPage = int.Parse(data["sumPage"].ToString());
            AddRows(data);
            page++;
        }
    }
}
