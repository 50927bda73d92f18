/*
 * Builds the role selection screen. Each time the window is enabled it asks the server for the
 * role list and creates one RoleData item per role under the grid. It then wires each item's
 * Toggle and exchange button. Selecting an owned role sends a use request. An unowned role opens
 * the shared Bunced dialog, whose confirm button either buys the role or only closes. The dialog
 * handlers share clickObj, id and isBuy, so the exchange click must run before confirm. Purchase
 * results update the user's coins and show the Success popup for one second, and disabling the
 * window destroys the generated items.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmRoleWindow : BaseUIWindow
{
    /// <summary>
    /// Parent of the generated role items; its ToggleGroup lets only one item toggle be on at a
    /// time.
    /// </summary>
    GameObject grid;
    GameObject bounced;//弹框
    GameObject btn_sure;//确定按钮
    GameObject btn_dis;//取消按钮
    GameObject success;//购买成功提示
    Sprite[] CostCoins;
    /// <summary>
    /// n0 to n5 are reused for every item while the list is built, so they only hold the current
    /// item's cost images for a moment.
    /// </summary>
    private Image n0;
    private Image n1;
    private Image n2;
    private Image n3;
    private Image n4;
    private Image n5;
    private Image tips;
    /// <summary>
    /// Decides what the confirm button does: true sends a purchase for id, false only closes the
    /// dialog. The exchange click and selecting an unowned role both set it.
    /// </summary>
    private bool isBuy;//是否购买
    /// <summary>
    /// Item whose exchange button was clicked last; the confirm handler reads it together with id.
    /// </summary>
    private GameObject clickObj;
    private int id = -1;//点击的角色ID
    List<ConfirmRoleInfo> roleInfo = new List<ConfirmRoleInfo>();
    List<GameObject> roleObj = new List<GameObject>();
    void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
        grid = transform.Find("Window/grid").gameObject;
        bounced = transform.Find("Bunced").gameObject;
        btn_dis = transform.Find("Bunced/btn_dis").gameObject;
        btn_sure = transform.Find("Bunced/btn_sure").gameObject;
        success = transform.Find("Success").gameObject;
        tips = transform.Find("Bunced/bg/content").GetComponent<Image>();
        isBuy = false;
        // On 1080-ratio screens the back button is moved by the window manager's pos1080 offset.
        if (GameManager.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            transform.Find("Btn_Back").localPosition -= WindowManager.Instance.pos1080;
        }
    }

    void OnEnable()
    {
        // The lists are rebuilt on every enable. Clearing them here keeps roleInfo[i] and
        // roleObj[i] paired for the items this response creates, since both are added in the same
        // step.
        roleInfo.Clear();
        roleObj.Clear();
        MusicGameNet.GetInstance(null).GetGameRole(GetGameRoleServer);
    }
    
    void Start()
    {
        RegisterEventClick("Btn_Back", go =>
        {
            OpenUIWindow(WindowName.ConfirmWindow.ToString());
        }, false);
    }
    private void OnDisable()
    {
        // Only the clones are removed here; the lists are cleared on the next enable. Destroy is
        // deferred to the end of the frame, so childCount stays the same while this loop runs.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);//删除prefab生成的克隆体
        }
    }
    /// <summary>
    /// 数据回调
    /// </summary>
    /// <param name="data"></param>
    private void GetGameRoleServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Both code and message must match; any other response leaves the grid empty.
        if (code == "200" && message == "success")
        {
            JsonData gameRoleInfo = data["gameRole"];
            List<ConfirmRoleInfo> roleArray = JsonMapper.ToObject<List<ConfirmRoleInfo>>(gameRoleInfo.ToJson());
            if (roleArray.Count > 0)
            {
                GameObject usedRoleObj = null;
                for (int i = 0; i < roleArray.Count; i++)
                {
                    ConfirmRoleInfo model = roleArray[i];
                    // A local path is used only when its file exists on disk; otherwise photo and
                    // photoDisplay keep whatever the server JSON gave.
                    string photoPath = "file:///" + AliYunDownload.Instance.RolePicPath + model.id + ".png";//保证下载下来的是最新的ID
                    string displayPath = "file:///" + AliYunDownload.Instance.RolePicPath + model.id + "w.png";//显示图
                    if (FileTool.IsExistFile(AliYunDownload.Instance.RolePicPath + model.id + ".png"))
                    {
                        model.photo = photoPath;
                    }
                    if (FileTool.IsExistFile(AliYunDownload.Instance.RolePicPath + model.id + "w.png"))
                    {
                        model.photoDisplay = displayPath;
                    }
                    GameObject rolePrefab = Resources.Load("Ele/RoleData") as GameObject;
                    GameObject itemObj = Instantiate(rolePrefab, grid.transform);
                    itemObj.name = roleArray[i].name;
                    roleInfo.Add(model);
                    roleObj.Add(itemObj);
                    // type picks the cost display: 0 shows cost with coin, 1 shows cost with gold,
                    // and any other value shows only free. For example, type 2 hides the cost
                    // images.
                    if (model.type == 0)//金币购买
                    {
                        itemObj.transform.Find("gold").gameObject.SetActive(false);
                        itemObj.transform.Find("free").gameObject.SetActive(false);
                        itemObj.transform.Find("cost").gameObject.SetActive(true);
                        itemObj.transform.Find("coin").gameObject.SetActive(true);
                    }
                    else if (model.type == 1)//金币购买
                    {
                        itemObj.transform.Find("gold").gameObject.SetActive(true);
                        itemObj.transform.Find("free").gameObject.SetActive(false);
                        itemObj.transform.Find("cost").gameObject.SetActive(true);
                        itemObj.transform.Find("coin").gameObject.SetActive(false);
                    }
                    else
                    {
                        itemObj.transform.Find("gold").gameObject.SetActive(false);
                        itemObj.transform.Find("free").gameObject.SetActive(true);
                        itemObj.transform.Find("cost").gameObject.SetActive(false);
                        itemObj.transform.Find("coin").gameObject.SetActive(false);
                    }
                    List<Image> nums = new List<Image>();
                    n0 = itemObj.transform.Find("cost/num0").GetComponent<Image>();
                    n1 = itemObj.transform.Find("cost/num1").GetComponent<Image>();
                    n2 = itemObj.transform.Find("cost/num2").GetComponent<Image>();
                    n3 = itemObj.transform.Find("cost/num3").GetComponent<Image>();
                    n4 = itemObj.transform.Find("cost/num4").GetComponent<Image>();
                    n5 = itemObj.transform.Find("cost/num5").GetComponent<Image>();
                    // The list holds the images from num5 down to num0, and SetSpriteNumber
                    // receives them in that order. A costMoney that is not an integer string makes
                    // int.Parse throw and stops the loop.
                    nums.Add(n5);nums.Add(n4);nums.Add(n3);nums.Add(n2);nums.Add(n1);nums.Add(n0);
                    MacroMethod.SetSpriteNumber(int.Parse(model.costMoney), nums, MusicGameManager.Instance.RoleNum);
                    RoleClick(itemObj, model);

                    // If several roles report statues 1, the last one becomes the default
                    // selection.
                    if (model.statues == 1)
                    {
                        usedRoleObj = itemObj;
                    }
                }
                // Pictures load for all items first, then the display pictures, and only after
                // that is the default role selected. Turning its Toggle on fires onValueChanged,
                // so an owned default role also sends a RoleUse request.
                ConfirmRoleDownload.GetInstance(null).LoadLocalRolePic(roleInfo, roleObj, () =>
                {
                    ConfirmRoleDownload.GetInstance(null).LoadLocalRoleDisplayPic(roleInfo, () =>
                    {
                        //加载完成，回调函数
                        if (usedRoleObj != null)
                        {
                            usedRoleObj.GetComponent<Toggle>().isOn = true;//选中默认被使用的角色
                        }
                    }, null);
                });
            }
        }
    }
    /// <summary>
    /// 角色事件
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="info"></param>
    private void RoleClick(GameObject obj, ConfirmRoleInfo info)
    {
        // Makes sure the item has a Toggle and joins it to the grid's group. Selecting one item
        // then turns the previous one off and runs its false branch.
        if (obj.GetComponent<Toggle>() == null) { obj.AddComponent<Toggle>(); }
        obj.GetComponent<Toggle>().group = grid.GetComponent<ToggleGroup>();
        GameObject btn_exchange = obj.transform.Find("exchange").gameObject;
        // isLock 0 means the role is owned; any other value takes the purchase branch.
        if (info.isLock == 0)//已购买
        {
            {
                btn_exchange.SetActive(false);
                obj.transform.Find("get").gameObject.SetActive(true);
                obj.GetComponent<Toggle>().onValueChanged.AddListener(value =>
                {
                    if (value)
                    {
                        obj.transform.Find("light").gameObject.SetActive(true);
                        obj.transform.Find("use").gameObject.SetActive(true);
                        // Selecting an owned role lights it and tells the server to use it;
                        // RoleUseServer checks the response.
                        MusicGameNet.GetInstance(null).RoleUse(info.id, RoleUseServer);
                    }
                    else
                    {
                        obj.transform.Find("light").gameObject.SetActive(false);
                        obj.transform.Find("use").gameObject.SetActive(false);
                    }
                });
            }
        }
        else//未购买
        {
            {
                btn_exchange.gameObject.SetActive(true);
                obj.transform.Find("get").gameObject.SetActive(false);
                obj.transform.Find("use").gameObject.SetActive(false);
                obj.GetComponent<Toggle>().onValueChanged.AddListener(value =>
                {
                    // Selecting a locked role shows the dialog with only the confirm button,
                    // centered. isBuy is false, so confirm only closes the dialog.
                    if (value)
                    {
                        bounced.SetActive(true);
                        btn_dis.SetActive(false);
                        ShowTip("roleTip/use");
                        btn_sure.transform.localPosition = new Vector3(0, -209, 0);
                        isBuy = false;
                    }
                });
                EventTriggerListener.Get(btn_exchange).onClick = go =>
                {
                    bounced.SetActive(true);
                    // Affordability compares the user's gameCoin with costMoney for types 0, 1 and
                    // 2. With gameCoin 500 and costMoney "300", the dui tip shows, cancel appears,
                    // confirm moves to x 184 and isBuy becomes true. With gameCoin 200 and type 0,
                    // the coin tip shows and confirm stands alone, centered. For type 2 without
                    // enough coins, no new tip is loaded.
                    if (info.type == 0 || info.type == 1 || info.type == 2)
                    {
                        if (GameManager.Instance.userInfo.gameCoin >= int.Parse(info.costMoney))
                        {
                            ShowTip("roleTip/dui");
                            btn_dis.SetActive(true);
                            btn_sure.transform.localPosition = new Vector3(184, -209, 0);
                            isBuy = true;
                        }
                        else
                        {
                            if (info.type == 0)
                            {
                                ShowTip("roleTip/coin");
                            }
                            else if (info.type == 1)
                            {
                                ShowTip("roleTip/gold");
                            }
                            btn_dis.SetActive(false);
                            btn_sure.transform.localPosition = new Vector3(0, -209, 0);
                            isBuy = false;
                        }
                    }
                    // Recorded whatever the outcome, so the confirm handler acts on this item.
                    clickObj = obj;
                    id = info.id;
                };
                // btn_sure and btn_dis are shared by all items, and onClick is assigned rather
                // than added, so each item replaces the previous handler. They still work for any
                // item because they read clickObj, id and isBuy instead of captured values.
                EventTriggerListener.Get(btn_sure).onClick = go =>
                {
                    if (isBuy)
                    {
                        // The bought item and id are kept for its listener, as clickObj and id change
                        // with the next exchange click.
                        GameObject bought = clickObj;
                        int boughtId = id;
                        // The item switches to its owned look as soon as the request is sent; the
                        // success popup appears only when PurchaseRoleServer gets code 200.
                        clickObj.transform.Find("exchange").gameObject.SetActive(false);
                        clickObj.transform.Find("get").gameObject.SetActive(true);
                        MusicGameNet.GetInstance(null).PurchaseRole(id, PurchaseRoleServer);
                        // Removing the locked-role listener before adding the owned one means
                        // selecting the item no longer opens the dialog; it lights the item and
                        // sends RoleUse instead.
                        clickObj.GetComponent<Toggle>().onValueChanged.RemoveAllListeners();
                        clickObj.GetComponent<Toggle>().onValueChanged.AddListener(value =>
                        {
                            if (value)
                            {
                                bought.transform.Find("light").gameObject.SetActive(true);
                                bought.transform.Find("use").gameObject.SetActive(true);
                                MusicGameNet.GetInstance(null).RoleUse(boughtId, RoleUseServer);
                            }
                            else
                            {
                                bought.transform.Find("light").gameObject.SetActive(false);
                                bought.transform.Find("use").gameObject.SetActive(false);
                            }
                        });
                    }
                    else
                    {
                        // Closes without buying. isBuy is set to true here and is set again by the
                        // next exchange click or locked selection.
                        bounced.Hide();
                        tips.sprite = null;
                        isBuy = true;
                    }
                };
                EventTriggerListener.Get(btn_dis).onClick = go =>
                {
                    bounced.Hide();
                    tips.sprite = null;
                };
            }
        }
    }
    /// <summary>
    /// Loads the tip sprite from Resources under Image/ and resizes the image to match, so each tip
    /// keeps its own size.
    /// </summary>
    void ShowTip(string tipname)
    {
        tips.sprite = Resources.Load<Sprite>("Image/"+tipname);
        tips.SetNativeSize();
    }
    /// <summary>
    /// Swaps the dialog for the success popup and clears the tip sprite.
    /// </summary>
    void HideTip()
    {
        bounced.Hide();
        success.Show();
        tips.sprite = null;
    }
    /// <summary>
    /// 购买结果
    /// </summary>
    /// <param name="data"></param>
    private void PurchaseRoleServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            // gameCoin is replaced with the server's value rather than reduced locally. sum is
            // clamped at zero before it becomes practiceCoin; for example, -5 becomes 0.
            GameManager.Instance.userInfo.gameCoin = int.Parse(data["gameCoin"].ToString());
            int coin = int.Parse(data["sum"].ToString());
            if (coin < 0)
            {
                coin = 0;
            }
            GameManager.Instance.userInfo.practiceCoin = coin;
            StartCoroutine(ShowSuccess());
        }
    }
    IEnumerator ShowSuccess()
    {
        HideTip();
        // Keeps the success popup visible for one second of scaled time.
        yield return new WaitForSeconds(1);
        success.Hide();
    }
    /// <summary>
    /// 角色使用结果
    /// </summary>
    /// <param name="data"></param>
    private void RoleUseServer(JsonData data)
    {
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        // Checks the same success pair as the other callbacks but takes no action on either
        // outcome.
        if (code == "200" && message == "success")
        {
        }
    }
}
