/*
 * Builds the song list for the chosen course when it is enabled, but only if GameManager.isReset
 * is set. The back button sets that flag again after leaving for a window chosen by course type
 * and login state. A "CollectDestroy" message removes grid rows by name and shows the noWindow
 * placeholder when the last row goes.
 */
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CourseWindow : BaseUIWindow
{
	private GameManager manager;
	private Transform windowGrid;
	private Transform modeBtn;
	private Transform speed;
	private Transform window;
	private GameObject back,nowindow;
	private Image title;
	private void Awake()
	{
		CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;
		// Messages named "CollectDestroy" sent to this window are routed to DestroyObj.
		MsgDispatcher.RegisterEvent(this, WindowName.CourseWindow, "CollectDestroy", DestroyObj);
		manager = Singleton<GameManager>.Instance;
		Init();
		if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
		{
			back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
		}
	}
	public void DestroyObj(object[] obj)
	{
		// The first element of the message array must be a string holding the row's name; any
		// other type makes the cast throw.
		CollectDestroy((string)obj[0]);
	}
	private void Init()
	{
        window= transform.Find("window");
		windowGrid = transform.Find("window/grid");
		modeBtn = transform.Find("ModeBtn");
		speed = transform.Find("speed");
		back = transform.Find("back").gameObject;
		nowindow = window.Find("noWindow").gameObject;
		title = transform.Find("bg/title").GetComponent<Image>();
	}
	private void OnEnable()
	{
		Singleton<GameManager>.Instance.ChooseWindowName = WindowName.CourseWindow;
		if (manager.isReset)
		{
			ResetSongList();
		}
	}
	void ResetSongList()
	{
		// A songId of -1 clears the song choice before the list is rebuilt.
		Singleton<GameManager>.Instance.chooseSongInfo.songId = -1;
		for (int i = 0; i < modeBtn.childCount; i++)
		{
			modeBtn.GetChild(i).Find("shadow").gameObject.Hide();
			modeBtn.GetChild(i).GetComponent<Toggle>().interactable = true;
			modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
		}
		// The title changes only when a sprite exists for this courseId. Otherwise the previous
		// title stays.
		if (Resources.Load<Sprite>("Image/Title/" + manager.chooseSongInfo.courseId) != null)
		{
			title.sprite = Resources.Load<Sprite>("Image/Title/" + manager.chooseSongInfo.courseId);
			title.SetNativeSize();
		}
		GetSongManager.GetInstance().GetSong(window, "courseEle", modeBtn, speed);
	}
	void Start()
	{
		RegisterEventClick(back, (GameObject go) =>
		{
			// Class type 129, or class type 6 while logged in, goes to the main window. A player
			// who is not logged in goes to login instead, and everyone else goes to the lesson
			// window.
			if (manager.chooseSongInfo.classTypeId == 129||(manager.chooseSongInfo.classTypeId == 6&&Singleton<GameManager>.Instance.isLogin))
			{
				OpenUIWindow(WindowName.MainWindow.ToString());
			}
			else if (!Singleton<GameManager>.Instance.isLogin)
			{
				CloseUIWindow();
				OpenUIWindow(WindowName.LoginWindow.ToString());
			}
			else
			{
				OpenUIWindow(WindowName.LessonWindow.ToString());
			}
			manager.isReset = true;
		}, false);
	}
	private void CollectDestroy(string name)
	{
		for (int i = 0; i < windowGrid.childCount; i++)
		{
			if (windowGrid.GetChild(i).name == name)
			{
				// Destroy is deferred, so the count still includes the row being removed. A count
				// of 1 means it is the last row.
				if (windowGrid.childCount == 1)
				{
					nowindow.Show();
				}
				GameObject.Destroy(windowGrid.GetChild(i).gameObject);
			}
		}
	}
	private void OnDisable()
	{
		for (int i = 0; i < modeBtn.childCount; i++)
		{
			modeBtn.GetChild(i).GetComponent<Toggle>().isOn = false;
		}
	}
}
