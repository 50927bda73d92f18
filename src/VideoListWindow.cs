/*
 * Lists the videos of the course chosen in VideoClassWindow and takes the header texts, background
 * sprite and courseId from GameManager fields that window set. On enable it draws every cached
 * page of that course or requests page 1; dragging the list to its bottom asks for the next page.
 * GetVideoList caches each reply by course id before adding rows. OnDisable destroys the rows, and
 * the next visit rebuilds them from the cache. A row's start button stores the video in
 * GameManager and sends the study-start request.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class VideoListWindow : BaseUIWindow
{
    #region UI variable

    //背景图片
    private Image bg;

    //视频课程列表界面
    private GameObject Window;

    //视频课程的具体列表
    private GameObject grid;

    //视频课程列表页面返回按钮
    private GameObject Btn_Back;

    //详情界面中的视频课程名称
    private Text Text_Name;

    //详情界面中的老师名字
    private Text Text_Teacher;

    //详情界面中的分类标题
    private Text Text_Type;

    //动态创建视频名称
    private Text text;

    private Scrollbar scrollbar;

    #endregion

    /// <summary>
    /// Set while a page request is on its way; the drag handler requests nothing more until
    /// GetVideoList clears it.
    /// </summary>
    private bool isLoading;


    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        Window = transform.Find("Window").gameObject;
        grid = transform.Find("Window/Grid").gameObject;
        Btn_Back = transform.Find("Btn_back").gameObject;
        scrollbar = transform.Find("Scrollbar").GetComponent<Scrollbar>();
        Text_Name = transform.Find("Text_name").GetComponent<Text>();
        Text_Teacher = transform.Find("Text_teacher").GetComponent<Text>();
        Text_Type = transform.Find("Text_classify").GetComponent<Text>();

        bg = transform.Find("bg").GetComponent<Image>();

        // Same back-button offset on the 1080 ratio as in VideoClassWindow.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            Btn_Back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    private void OnEnable()
    {
        //设置详情界面的数据
        bg.sprite = Singleton<GameManager>.Instance.currentSprite;
        Text_Name.text = Singleton<GameManager>.Instance.name;
        Text_Teacher.text = Singleton<GameManager>.Instance.Teacher;
        Text_Type.text = Singleton<GameManager>.Instance.Type;

        Singleton<GameManager>.Instance.ChooseWindowName = WindowName.VideoListWindow;
        // OnDisable empties the grid, so the cached branch rebuilds all stored pages at once,
        // while a first visit waits for page 1.
        if (Singleton<GameManager>.Instance.videoInfo.ContainsKey(Singleton<GameManager>.Instance.chooseSongInfo.courseId))
        {
            //直接使用缓存存储的数据
            CreatVideoListInfo(Singleton<GameManager>.Instance.videoInfo[Singleton<GameManager>.Instance.chooseSongInfo.courseId].videoInfo);
        }
        else
        {
            int courseId = Singleton<GameManager>.Instance.chooseSongInfo.courseId;
            isLoading = true;
            // The course id is captured now, so the reply is filed under this course even if the
            // selection changes before it arrives.
            MusicGameNet.GetInstance().GetVideoInfo(1, courseId, (data) => GetVideoList(data, courseId));
        }

        // 1 puts the list at its top.
        scrollbar.value = 1;

    }

    private void Start()
    {
        //返回按钮监听事件
        EventTriggerListener.Get(Btn_Back).SetScaleChange(false).onUp = delegate(GameObject go)
        {
            // The shared detail fields are emptied after the class window is asked to open, and
            // isVideo goes back to false.
            OpenUIWindow(WindowName.VideoClassWindow.ToString());
            Singleton<GameManager>.Instance.isVideo = false;
            Singleton<GameManager>.Instance.currentSprite = null;
            Singleton<GameManager>.Instance.name = String.Empty;
            Singleton<GameManager>.Instance.Teacher = String.Empty;
            Singleton<GameManager>.Instance.Type = String.Empty;
        };
        //滑动到底部继续下载数据
        EventTriggerListener.Get(Window).SetScaleChange(false).my_DragEnd = delegate(GameObject go)
        {
            // 0 is the bottom; without a cache entry there is no sumPage yet, so nothing is
            // requested.
            if (scrollbar.value == 0 && Singleton<GameManager>.Instance.videoInfo.ContainsKey(Singleton<GameManager>.Instance.chooseSongInfo.courseId))
            {
                ProxyVideoInfo videoInfos = Singleton<GameManager>.Instance.videoInfo[Singleton<GameManager>.Instance.chooseSongInfo.courseId];
                // currentPage holds the next page to load, so the request stops once it passes
                // sumPage; while a page's reply is on its way no other page is asked for.
                if (videoInfos.currentPage <= videoInfos.sumPage && !isLoading)
                {
                    int courseId = Singleton<GameManager>.Instance.chooseSongInfo.courseId;
                    isLoading = true;
                    MusicGameNet.GetInstance().GetVideoInfo(videoInfos.currentPage, courseId, (data) => GetVideoList(data, courseId));
                }
            }
        };
    }

    private void OnDisable()
    {
        //清空列表
        if (grid.transform.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so the loop reaches every child.
            for (int i = 0; i < grid.transform.childCount; i++)
            {
                Destroy(grid.transform.GetChild(i).gameObject);
            }
        }
    }

    #region 视频课堂列表的业务逻辑
    
    /// <summary>
    /// 从服务器获取具体的视频课程数据
    /// </summary>
    /// <param name="data"></param>
    private void GetVideoList(JsonData data, int courseId)
    {
        // Cleared before the status check, so a failed reply doesn't block later drags.
        isLoading = false;
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            ProxyVideoInfo info = new ProxyVideoInfo();
            JsonData videoInfo = data["videoInfo"];
            info.videoInfo = JsonMapper.ToObject<List<VideoInfo>>(videoInfo.ToJson());
            info.sumPage = int.Parse(data["sumPage"].ToString());
            if (info.videoInfo.Count > 0)
            {
                if (Singleton<GameManager>.Instance.videoInfo.ContainsKey(courseId))
                {
                    // Later pages are appended to the cached list; the stored sumPage stays the
                    // one from the first cached reply.
                    Singleton<GameManager>.Instance.videoInfo[courseId].videoInfo.AddRange(info.videoInfo);
                }
                else
                {
                    Singleton<GameManager>.Instance.videoInfo.Add(courseId, info);
                }
                // As in VideoClassWindow, raising a value below 1 to 1 before the increment leaves
                // 2 after page 1, the next page to request.
                if (Singleton<GameManager>.Instance.videoInfo[courseId].currentPage < 1)
                {
                    Singleton<GameManager>.Instance.videoInfo[courseId].currentPage = 1;
                }
                Singleton<GameManager>.Instance.videoInfo[courseId].currentPage++;
                Debug.LogError("page====" + Singleton<GameManager>.Instance.videoInfo[courseId].currentPage);
                // Only the new page's rows are instantiated; rows already in the grid are kept.
                // The data is cached under the course it was asked for; rows are added only while
                // this window shows that course.
                if (courseId == Singleton<GameManager>.Instance.chooseSongInfo.courseId && gameObject.activeSelf)
                {
                    CreatVideoListInfo(info.videoInfo);
                }
            }
        }
    }
    /// <summary>
    /// 生成每条视频课程信息
    /// </summary>
    /// <param name="videoinfo"></param>
    private void CreatVideoListInfo(List<VideoInfo> videoinfo)
    {
        for (int i = 0; i < videoinfo.Count; i++)
        {
            VideoInfo videoInfo = videoinfo[i];
            //加载子列表
            var prefab = Resources.Load<GameObject>(string.Format("VideoClass/VideoListdata"));
            var item = Instantiate(prefab, grid.transform);
            item.name = videoInfo.videoId.ToString();

            //开始游戏提示按钮
            GameObject prompt = item.transform.Find("Btn_start").gameObject;

            //获取文字组件
            text = item.transform.Find("Text_name").GetComponent<Text>();
            text.text = videoInfo.videoName;

            // videoInfo is declared inside the loop, so each button's handler uses its own row's
            // video.
            EventTriggerListener.Get(prompt).onClick = delegate(GameObject go)
            {
                //记录学习记录
                Singleton<GameManager>.Instance.chooseSongInfo.songId = videoInfo.videoId;
                Singleton<GameManager>.Instance.chooseSongInfo.studyType = 5;
                Singleton<GameManager>.Instance.isVideo = true;
                Singleton<GameManager>.Instance.videoPath = videoInfo.videoCover;
                MusicGameNet.GetInstance().SaveStudyRecordStart(GetSongManager.GetInstance().SaveStartServer);
            };
        }
    }

    #endregion
}
