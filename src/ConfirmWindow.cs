/*
 * Shows the player's own standing and a paged ranking list, and sends button clicks to the related
 * windows. Each time the window is enabled it asks the server for the player's own info. That
 * callback fills the header, loads the player's avatar, and only then asks for ranking page 1.
 * Each ranking reply adds rows to the grid, starts the avatar downloads for that page and moves
 * page forward, while a drag to the list bottom asks for the next page. Both paths share the
 * isLoading flag, so the drag handler never sends a ranking request while one is outstanding.
 */
using DG.Tweening;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 确认弹窗主页面
/// </summary>
public class ConfirmWindow : BaseUIWindow
{
	private GameObject scrollbar;
	private GameObject grid;
	private GameObject window;
	private GameObject human;
	private GameObject noRank;
	private GameObject datas;
	private Text my_names, my_rank, my_mark, my_num;
	private Image my_head, head, dan;
	private List<ConfirmRankInfo> rankInfoList = new List<ConfirmRankInfo>();
	private List<ConfirmRoleInfo> ownRoleList = new List<ConfirmRoleInfo>();
	private List<GameObject> rankObj = new List<GameObject>();
	private ConfirmRoleInfo roleInfo = new ConfirmRoleInfo();
	/// <summary>
	/// Next ranking page to request. It starts at 1, is reset in OnEnable and goes up only after a
	/// successful ranking reply.
	/// </summary>
	private int page;
	/// <summary>
	/// Page total from the latest ranking reply. Before any reply it is 0, so the drag check
	/// page&lt;=sumPage fails and no paging happens.
	/// </summary>
	private int sumPage;
	private bool isLoading;
	private void Awake()
	{
		CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
		my_names = transform.Find("MyInfos/name").GetComponent<Text>();
		my_rank = transform.Find("MyInfos/Data/rank").GetComponent<Text>();
		my_num = transform.Find("MyInfos/Data/number").GetComponent<Text>();
		my_mark = transform.Find("MyInfos/Data/score").GetComponent<Text>();
		my_head = transform.Find("MyInfos/Head").GetComponent<Image>();
		dan = transform.Find("MyInfo/Dan").GetComponent<Image>();
		noRank = transform.Find("MyInfos/NoRank").gameObject;
		datas = transform.Find("MyInfos/Data").gameObject;
		human = transform.Find("MyInfo/Human").gameObject;
		grid = transform.Find("Window/grid").gameObject;
		window = transform.Find("Window").gameObject;
		scrollbar = transform.Find("Scrollbar").gameObject;
		page = 1;
		// On screens with the 1080 ratio, the back button is moved by the shared pos1080 offset.
		if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
		{
			transform.Find("Btn_back").localPosition -= Singleton<WindowManager>.Instance.pos1080;
		}
	}
	private void Start()
	{
		//记录滑动的值
		EventTriggerListener.Get(window).SetScaleChange(false).my_DragEnd = (GameObject go) =>
		{
			// Loads the next page only when the list is dragged to its bottom (scrollbar value 0),
			// pages remain and no page is on its way. With sumPage 3, pages 1 to 3 load, and page
			// then stands at 4, so further drags do nothing.
			if( scrollbar.GetComponent<Scrollbar>().value==0&&page<=sumPage&&!isLoading)
			{
				isLoading = true;
				MusicGameNet.GetInstance().GetCustomRank(page, GetCustomRankServer);
			}
		};

		RegisterEventClick("Prize", (GameObject go) =>
		{
			OpenUIWindow(WindowName.ConfirmPrizeWindow.ToString());
		});
		RegisterEventClick("role", (GameObject go) =>
		{
			OpenUIWindow(WindowName.ConfirmRoleWindow.ToString());
		});
		RegisterEventClick("rule", (GameObject go) => {
			OpenUIWindow(WindowName.ConfirmRuleWindow.ToString());
		});
		RegisterEventClick("record", (GameObject go) => {
			OpenUIWindow(WindowName.ConfirmRecordWindow.ToString());
		});
		RegisterEventClick("Btn_begin", (GameObject go) =>
		{
			OpenUIWindow(WindowName.ConfirmConditionWindow.ToString());
		});

		RegisterEventClick("Btn_back", (GameObject go) =>
		{
			MacroPara.isMission = false;
			Singleton<GameManager>.Instance.isReset = true;
			AudioManager.GetInstance().PlayBGM("Audio/BGM-Short");
			OpenUIWindow(WindowName.MainWindow.ToString());
		}, false);
		RegisterEventClick("Human", (GameObject go) =>
		{
			OpenUIWindow(WindowName.ConfirmRoleWindow.ToString());
		}, false);
	}
	private void OnEnable()
	{
		MacroPara.isMission = true;
		my_head.sprite = Singleton<GameManager>.Instance.userInfo.headPic;
		// A value of 1 puts the list back at the top, so a position left over from the last visit
		// can't meet the drag handler's bottom check (value 0).
		scrollbar.GetComponent<Scrollbar>().value = 1;
		page = 1;
		// The mission track is started only when the current clip is a different one, so reopening
		// the window doesn't restart music that is already playing.
		if (AudioManager.GetInstance()._BGM.clip != Resources.Load<AudioClip>("Audio/Mission/MissionBGM"))
		{
			AudioManager.GetInstance().PlayBGM("Audio/Mission/MissionBGM");
		}
		//获取自定义基础信息
		MusicGameNet.GetInstance().GetCustomInfo(GetCustomInfoServer);
	}

	/// <summary>
	/// 关闭窗口时重置参数
	/// </summary>
	private void OnDisable()
	{
		rankInfoList.Clear();
		ownRoleList.Clear();
		rankObj.Clear();
		// Destroy takes effect at the end of the frame, so childCount stays the same during this
		// loop and every old row is visited.
		for (int i = 0; i < grid.transform.childCount; i++)
			GameObject.Destroy(grid.transform.GetChild(i).gameObject);
	}
	/// <summary>
	/// 获取基础信息回调
	/// </summary>
	/// <param name="data"></param>
	private void GetCustomInfoServer(JsonData data)
	{
		string code = data["code"].ToString();
		string msg = data["message"].ToString();
		// Any other code or message is ignored here. In that case no ranking request is sent, and
		// the list stays empty.
		if (code == "200" && msg == "success")
		{
			ownRoleList.Clear();
			JsonData CustomInfo = data["customInfo"];
			JsonData userCheckoutInfo = data["userCheckoutInfo"];
			int isRanking = int.Parse(data["isRanking"].ToString());
			//自解析自定义信息
			ConfirmSelfInfo confirmSelf = JsonMapper.ToObject<ConfirmSelfInfo>(CustomInfo.ToJson());
			UserCheckoutInfo userInfo = JsonMapper.ToObject<UserCheckoutInfo>(userCheckoutInfo.ToJson());

			int paragraphId = int.Parse(userInfo.paragraphId);
			string roleid;
			// If the reply has no roleId key, a fixed default role id is used instead.
			if (userCheckoutInfo.ContainsKey("roleId"))
				roleid = userInfo.roleId.ToString();
			else
				roleid = "29";
			roleInfo.photoDisplay = userInfo.role;

			if (isRanking == 1)
			{
				datas.SetActive(true);
				noRank.SetActive(false);
				my_rank.text = confirmSelf.rank.ToString();
				my_mark.text = confirmSelf.score.ToString();
				my_num.text = confirmSelf.customNum.ToString();
			}
			else
			{
				datas.SetActive(false);
				noRank.SetActive(true);
			}
			my_names.text = confirmSelf.userName;
			MacroMethod.CheckNameCount(my_names, confirmSelf.userName);
			dan.sprite = ResourceLoadManager.GetInstance().LoadSpriteOfBundle(AssetBundleName.androiddan, paragraphId.ToString());
			//检测图片文件是否已经下载过
			if (FileTool.IsExistFile(Singleton<AliYunDownload>.Instance.RolePicPath + roleid + "w.png"))

			{
				roleInfo.photoDisplay = "file:///" +  Singleton<AliYunDownload>.Instance.RolePicPath + roleid + "w.png";
			}
			// roleInfo is one reused field object, and the list was cleared above, so the loader
			// gets exactly one entry. That entry is paired with the human object.
			ownRoleList.Add(roleInfo);
			List<GameObject> ownRoleObjs = new List<GameObject>();
			ownRoleObjs.Add(human);
			//获取自己的头像
			ConfirmRoleDownload.GetInstance().LoadLocalRoleDisplayPic(ownRoleList, () =>
			{
				// Page 1 is requested only after the own-avatar load finishes. Setting isLoading
				// here stops a drag from sending a second request at the same time.
				isLoading = true;
				MusicGameNet.GetInstance().GetCustomRank(1, GetCustomRankServer);
			}, ownRoleObjs);
		}
	}
	/// <summary>
	/// 获取排行榜回调
	/// </summary>
	/// <param name="data"></param>
	private void GetCustomRankServer(JsonData data)
	{
		// The flag is cleared before the code is checked, so a failed reply doesn't block paging.
		// page is then not advanced, so the next bottom drag asks for the same page again.
		isLoading = false;
		string code = data["code"].ToString();
		string msg = data["message"].ToString();
		if (code == "200" && msg == "success")
		{
			// Both lists are made anew on each page, so they hold only the newest page while the
			// grid keeps earlier rows. The avatar callback below then matches rankObj[i] to
			// rankInfoList[i] within its own page only, even once a later page has come.
			rankInfoList = new List<ConfirmRankInfo>();
			rankObj = new List<GameObject>();
			JsonData CustomInfo = data["customInfo"];
			sumPage = int.Parse(data["sumPage"].ToString());
			List<ConfirmRankInfo> confirmRankInfo = JsonMapper.ToObject<List<ConfirmRankInfo>>(CustomInfo.ToJson());
			if (confirmRankInfo.Count > 0)
			{
				//按照返回键的List生成排行榜
				for (int i = 0; i < confirmRankInfo.Count; i++)
				{
					rankInfoList.Add(confirmRankInfo[i]);
					GameObject rankPrefab = Resources.Load("Ele/ConfirmData") as GameObject;
					//生成物体
					GameObject row = GameObject.Instantiate(rankPrefab, grid.transform);
					rankObj.Add(row);
					MacroMethod.CheckNameCount(row.transform.Find("name").GetComponent<Text>(), confirmRankInfo[i].userName);
					row.transform.Find("score").GetComponent<Text>().text = confirmRankInfo[i].score.ToString();
					row.transform.Find("number").GetComponent<Text>().text = confirmRankInfo[i].customNum.ToString();
					//计算排名
					int rankNum = confirmRankInfo[i].rank;
					// Ranks 1 to 3 show a medal sprite, for example rank 2 loads "Image/Rank/2".
					// Rank 7 hides the image and shows the text "7".
					if (rankNum <= 3)
					{
						row.transform.Find("rank").gameObject.SetActive(false);
						row.transform.Find("rankImage").gameObject.SetActive(true);
						Image image = row.transform.Find("rankImage").GetComponent<Image>();
						image.sprite = Resources.Load<Sprite>("Image/Rank/" + rankNum);
					}
					else
					{
						row.transform.Find("rank").gameObject.SetActive(true);
						row.transform.Find("rankImage").gameObject.SetActive(false);
						row.transform.Find("rank").GetComponent<Text>().text = confirmRankInfo[i].rank.ToString();
					}
				}
				// Local copies fix this page's lists for the callback below, even after later
				// replies replace the rankInfoList and rankObj fields.
				List<ConfirmRankInfo> pageInfos = rankInfoList;
				List<GameObject> pageObjs = rankObj;
				if (rankInfoList.Count > 0)
					ConfirmRoleDownload.GetInstance().LoadRankRolePic(rankInfoList, () =>
					{
						Debug.LogError("rankObj.Count==" + rankObj.Count + "rankInfoList==" + rankInfoList.Count);
						for (int i = 0; i < pageObjs.Count; i++)
						{
							// A row keeps its current head sprite if no picture was stored for its
							// token.
							if (ConfirmRoleDownload.GetInstance().headDic.ContainsKey(pageInfos[i].token))
							{
								pageObjs[i].transform.Find("head").GetComponent<Image>().sprite = ConfirmRoleDownload.GetInstance().headDic[pageInfos[i].token];
							}
						}
					});
			}
			// The page counter moves on even when the page came back empty.
			page++;
		}
	}
}
