/*
 * Shows video-course categories on the left and the courses of the selected category on the right,
 * and pages in more courses when the right list is dragged to its bottom. Category and course data
 * are cached in GameManager, with courses kept in a dictionary keyed by category id, so returning
 * to a category redraws it from the cache instead of asking the server. Server replies arrive
 * through GetVideoTypeServer and GetVideoClass, which fill the cache and then call CreateVideotype
 * or CreateVideoinfo to instantiate rows. Picking a course stores its details in GameManager
 * before VideoListWindow opens, and that window reads them back.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 视频课堂分类界面
/// </summary>
public class VideoClassWindow : BaseUIWindow
{
    #region UI Variable

    ///返回按钮
    private GameObject Btn_back;
    ///右侧课程界面
    private GameObject Classwindow;
    ///右侧课程下的grid
    private GameObject Classgrid;
    ///左侧分类界面
    private GameObject TypeWindow;
    /// 左侧分类下的grid
    private GameObject TypeGrid;
    ///右侧课程的滚动条
    private GameObject ClassScrollbar;
    
    ///左侧分类的滚动条
    private Scrollbar typeScrollbar;

    #endregion

    /// <summary>
    /// Id string of the category whose courses are shown on the right; a toggle's name is compared
    /// with it so that choosing the same category again doesn't reload it.
    /// </summary>
    private string currentName;
    /// <summary>
    /// Runs parallel to typeItems by index; CreateVideotype rebuilds both.
    /// </summary>
    private List<VideoTypeInfo> Typeinfo = new List<VideoTypeInfo>();
    private List<VideoClassInfo> VideoClassList = new List<VideoClassInfo>();
    private List<GameObject> typeItems = new List<GameObject>();
    /// <summary>
    /// classItems and VideoClassList run parallel by index and hold only the rows made by the
    /// latest CreateVideoinfo call, which the cover-sprite callback walks.
    /// </summary>
    private List<GameObject> classItems = new List<GameObject>();
    private int Initpage = 1;
    private int videoTypeId = -1; 
    /// <summary>
    /// True from a course-page request until its reply reaches GetVideoClass; the drag handler
    /// sends no request while it is set.
    /// </summary>
    private bool isLoading;

    private void Awake()
    {
        CurrentUIType.uiWindowShowMode = UIWindowShowMode.HideOther;

        Btn_back = transform.Find("Btn_back").gameObject;
        Classwindow = transform.Find("ClassWindow").gameObject;
        Classgrid = transform.Find("ClassWindow/Grid").gameObject;

        TypeWindow = transform.Find("TypeWindow").gameObject;
        TypeGrid = transform.Find("TypeWindow/Grid").gameObject;
        ClassScrollbar = transform.Find("ClassWindow/Scrollbar").gameObject;
        typeScrollbar = TypeWindow.transform.Find("Scrollbar").GetComponent<Scrollbar>();
       
        // On the 1080 screen ratio the back button is shifted by the shared pos1080 offset, once
        // per instance because Awake runs once.
        if (Singleton<GameManager>.Instance.screenRatio == ScreenRatio.ratio1080)
        {
            Btn_back.transform.localPosition -= Singleton<WindowManager>.Instance.pos1080;
        }
    }

    private void OnEnable()
    {
        //重置上一次选中分类的名称
        currentName = String.Empty;
        // A non-empty cached category list means rows from an earlier visit are still in both
        // grids, so nothing is cleared or requested; only an empty cache starts the category
        // request.
        if (Singleton<GameManager>.Instance.videoTypeInfo.Count > 0)
        {
        }
        else
        {
            //清空左侧分类里面的列表
            if (TypeGrid.transform.childCount > 0)
            {
                // Destroy takes effect at the end of the frame, so childCount stays the same
                // during the loop and every child is reached.
                for (int i = 0; i < TypeGrid.transform.childCount; i++)
                {
                    Destroy(TypeGrid.transform.GetChild(i).gameObject);
                }
            }

            //清空右侧课程列表内的数据
            if (Classgrid.transform.childCount > 0)
            {
                for (int i = 0; i < Classgrid.transform.childCount; i++)
                {
                    Destroy(Classgrid.transform.GetChild(i).gameObject);
                }
            }
            // GetVideoTypeServer builds the category toggles when the response arrives, so the list
            // stays empty until then.
            MusicGameNet.GetInstance().GetVideoType(GetVideoTypeServer);
        }
        
        //重置左侧分类的滚动条到最上面
        typeScrollbar.value = 1;
    }


    private void Start()
    {
        // Releasing the back button returns to the main window.
        EventTriggerListener.Get(Btn_back).SetScaleChange(false).onUp = delegate(GameObject go)
        {
            OpenUIWindow(WindowName.MainWindow.ToString());
        };
        
        //滑动到底部继续下载数据
        EventTriggerListener.Get(Classwindow).SetScaleChange(false).my_DragEnd = delegate(GameObject go)
        {
            // Until the first page of the selected category is cached there is no page count to
            // check, so the drag does nothing.
            if (!Singleton<GameManager>.Instance.VideoClassInfo.ContainsKey(Singleton<GameManager>.Instance.chooseSongInfo.lessonId))
            {
                return;
            }
            ProxyVideoClassInfo info = Singleton<GameManager>.Instance.VideoClassInfo[Singleton<GameManager>.Instance.chooseSongInfo.lessonId];
            // A scrollbar value of 0 means the list is at its bottom. currentPage is the next page
            // to ask for, so with sumPage 3 the requests go out for pages 2 and 3 and stop once
            // currentPage reaches 4. No page is asked for while the reply for the last one is on
            // its way.
            if (ClassScrollbar.GetComponent<Scrollbar>().value == 0 && info.currentPage <= info.sumPage && !isLoading)
            {
                // The id is copied before the request, so the reply is filed under the category it
                // was asked for even if the selection changes meanwhile.
                int lessonId = Singleton<GameManager>.Instance.chooseSongInfo.lessonId;
                isLoading = true;
                MusicGameNet.GetInstance().GetVideoClass(info.currentPage, lessonId, (data) => GetVideoClass(data, lessonId));
            }
        };

    }
    
    private void OnDisable()
    {
    }

    #region 视频课堂分类的具体业务

    //获取视频课程的分类信息
    public void GetVideoTypeServer(JsonData data)
    {
        // Only a reply whose code is "200" and message is "success" is used; any other reply
        // leaves the cache and the grid as they were.
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            JsonData videoTypeInfo = data["videoTypeInfo"];
            // Storing the list in GameManager makes later OnEnable calls take the cached branch
            // and skip this request.
            Singleton<GameManager>.Instance.videoTypeInfo = JsonMapper.ToObject<List<VideoTypeInfo>>(videoTypeInfo.ToJson());
            if (Singleton<GameManager>.Instance.videoTypeInfo.Count > 0)
            {
                CreateVideotype(Singleton<GameManager>.Instance.videoTypeInfo);
            }
        }
    }

    public void GetVideoClass(JsonData data, int lessonId)
    {
        // Cleared before the status check, so a failed or empty reply still lets the next drag ask
        // again.
        isLoading = false;
        string code = data["code"].ToString();
        string message = data["message"].ToString();
        if (code == "200" && message == "success")
        {
            ProxyVideoClassInfo info = new ProxyVideoClassInfo();
            JsonData videoInfo = data["videoClassInfo"];
            info.videoClassInfo = JsonMapper.ToObject<List<VideoClassInfo>>(videoInfo.ToJson());
            // int.Parse throws if sumPage is not a whole number, which ends this handler before
            // anything is cached.
            info.sumPage = int.Parse(data["sumPage"].ToString());
            // An empty page changes nothing, currentPage included, so the next drag to the bottom
            // asks for the same page again.
            if (info.videoClassInfo.Count > 0)
            {
                if (Singleton<GameManager>.Instance.VideoClassInfo.ContainsKey(lessonId))
                {
                    // Later pages are appended to the cached list, so it holds every page received
                    // in arrival order; the stored sumPage stays the one from the first cached
                    // reply.
                    Singleton<GameManager>.Instance.VideoClassInfo[lessonId].videoClassInfo.AddRange(info.videoClassInfo);
                }
                else
                {
                    Singleton<GameManager>.Instance.VideoClassInfo.Add(lessonId, info);
                }
                // A value below 1 is raised to 1 before the increment, so an entry starting at 0
                // or 1 reads 2 after page 1 arrives, which is the next page the drag handler asks
                // for; page 2 then makes it 3.
                if (Singleton<GameManager>.Instance.VideoClassInfo[lessonId].currentPage < 1)
                {
                    Singleton<GameManager>.Instance.VideoClassInfo[lessonId].currentPage = 1;
                }
                Singleton<GameManager>.Instance.VideoClassInfo[lessonId].currentPage++;
                // Only this page's items are instantiated; rows from earlier pages stay in
                // Classgrid and the new rows are added below them. A page of a category left
                // before it arrived is only cached.
                if (lessonId == Singleton<GameManager>.Instance.chooseSongInfo.lessonId)
                {
                    CreateVideoinfo(info.videoClassInfo);
                }
            }
        }
    }
    
    //创建视频课程分类的信息
    public void CreateVideotype(List<VideoTypeInfo> videoTypeInfo)
    { 
        // typeItems and Typeinfo run in parallel by index, so the sprite callback below can pair
        // each toggle with its category.
        typeItems.Clear();
        Typeinfo.Clear();
        
        for (int i = 0; i < videoTypeInfo.Count; i++)
        {
            var v = videoTypeInfo[i];
            Typeinfo.Add(v);
            // Every category uses the same prefab.
            GameObject prefab = Resources.Load<GameObject>(string.Format("VideoClass/VideoType/1"));
            GameObject obj = Instantiate(prefab, TypeGrid.transform);
            typeItems.Add(obj);
            // The category id is kept as the object name; the toggle listener parses it back with
            // int.Parse to record the selection and look up the cache.
            obj.name = v.videoTypeId.ToString();
            
            // States 3 and 2 both show the lock and disable the toggle, which also keeps the
            // default selection at the end of this method from picking them.
            if (v.videoTypeState == 3)
            {
                // 暂未开放
                obj.transform.Find("lock").gameObject.SetActive(true);
                obj.GetComponent<Toggle>().interactable = false;
            }
            else if (v.videoTypeState == 2)
            {
                // 暂无数据
                obj.transform.Find("lock").gameObject.SetActive(true);
                obj.GetComponent<Toggle>().interactable = false;
            }

            //添加监听
            obj.GetComponent<Toggle>().group = TypeGrid.GetComponent<ToggleGroup>();
            // All toggles share the grid's ToggleGroup, so turning one on turns the previous one
            // off; that off event does nothing because only a true value is handled.
            obj.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
            {
                if (value)
                {
                    // Choosing the category already shown does nothing; OnEnable empties
                    // currentName, so this check doesn't carry over between visits.
                    if (currentName != obj.name)
                    {
                        // The selection is recorded in GameManager first, because the drag handler
                        // and GetVideoClass read its lessonId to tell which category is current.
                        Singleton<GameManager>.Instance.SetChooseSongInfo(2, int.Parse(obj.name));
                        
                        //清空右侧课程列表内的数据
                        if (Classgrid.transform.childCount > 0)
                        {
                            for (int j = 0; j < Classgrid.transform.childCount; j++)
                            {
                                Destroy(Classgrid.transform.GetChild(j).gameObject);
                            }
                        }
                        
                        //仅从服务器获取该分类的第一页的数据，如果后续有页数，滑动滑到最下面再去获取后续的数据
                        //直接使用缓存存储的数据,先判断缓存是否有这个数据，如果没有在请求
                        if (Singleton<GameManager>.Instance.VideoClassInfo.ContainsKey(int.Parse(obj.name)))
                        {
                            // A cached category is redrawn from every page stored so far, with no
                            // request, and its currentPage goes on paging from where it stopped.
                            CreateVideoinfo(Singleton<GameManager>.Instance.VideoClassInfo[int.Parse(obj.name)].videoClassInfo);
                        }
                        else
                        {
                            int lessonId = int.Parse(obj.name);
                            // isLoading is shared with the drag handler, so no further page is
                            // requested before this first one arrives.
                            isLoading = true;
                            MusicGameNet.GetInstance().GetVideoClass(1, lessonId, (data) => GetVideoClass(data, lessonId));
                        }
                        
                        currentName = obj.name;
                    }
                   
                }
            });
        }

        if (Typeinfo.Count > 0)
        {
            // Once the category pictures are in typeDic, each toggle gets the sprite of the
            // category at the same index; ids missing from typeDic keep the prefab's image.
            VideoClassDownload.GetInstance().LoadVideoTypePic(Typeinfo, VideoClassDownload.GetInstance().typeDic, delegate
            {
                for (int i = 0; i < typeItems.Count; i++)
                {
                    if (VideoClassDownload.GetInstance().typeDic.ContainsKey(Typeinfo[i].videoTypeId))
                    {
                        typeItems[i].GetComponent<Image>().sprite = VideoClassDownload.GetInstance().typeDic[Typeinfo[i].videoTypeId];
                    }
                    
                }
            });
        }
        
        //默认选中第一个未上锁的分类
        for (int i = 0; i < TypeGrid.transform.childCount; i++)
        {
            // Turning a toggle on fires its listener, so this loads the chosen category's courses
            // at once; if every category is locked, none is selected and the course grid stays
            // empty.
            if (TypeGrid.transform.GetChild(i).GetComponent<Toggle>().interactable)
            {
                TypeGrid.transform.GetChild(i).GetComponent<Toggle>().isOn = true;
                break;
            }
        }
        
    }
    
    public void CreateVideoinfo(List<VideoClassInfo> videoClassInfo)
    {
        // Only the tracking lists are cleared, not Classgrid, so rows from earlier pages stay on
        // screen while the sprite callback handles only the rows made by this call.
        classItems.Clear();
        VideoClassList.Clear();
        for (int i = 0; i < videoClassInfo.Count; i++)
        {
            var classinfo = videoClassInfo[i];
            GameObject prefab = Resources.Load<GameObject>(string.Format("VideoClass/VideoClass/Vidoedata"));
            GameObject obj = Instantiate(prefab, Classgrid.transform);
            VideoClassList.Add(classinfo);
            classItems.Add(obj);
            
            //课程名称
            var classname = obj.transform.Find("mask/Text").GetComponent<Text>();
            classname.text = classinfo.videoClassName;
            if (classname.GetComponent<SongClickMove>() == null)
            {
                classname.gameObject.AddComponent<SongClickMove>();
            }
            // A name whose preferred width is over 288 gets TextMove and a shorter one gets
            // ResetSongEle; the component is added first if the prefab lacks it.
            if (classname.preferredWidth > 288)
            {
                classname.GetComponent<SongClickMove>().TextMove();
            }
            else
            {
                classname.GetComponent<SongClickMove>().ResetSongEle();
            }
            // The course id goes into the object name and is parsed back when the toggle is
            // chosen.
            obj.name = classinfo.videoClassId.ToString();
            // Locked courses can't be turned on, so their listener never opens the list window.
            if (classinfo.videoClassState == 2)
            {
                // 暂无数据
                obj.transform.Find("lock").gameObject.SetActive(true);
                obj.GetComponent<Toggle>().interactable = false;
            }
            else if (classinfo.videoClassState == 3)
            {
                // 暂未开放
                obj.transform.Find("lock").gameObject.SetActive(true);
                obj.GetComponent<Toggle>().interactable = false;
            }

            obj.GetComponent<Toggle>().group = Classgrid.GetComponent<ToggleGroup>();
            obj.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
            {
                if (value)
                {
                    // These GameManager fields are set before OpenUIWindow because
                    // VideoListWindow's OnEnable reads them for its header, background and
                    // courseId.
                    Singleton<GameManager>.Instance.SetChooseSongInfo(3, int.Parse(obj.name));
                    Singleton<GameManager>.Instance.currentSprite = obj.transform.Find("Image").GetComponent<Image>().sprite;
                    Singleton<GameManager>.Instance.name = classinfo.videoClassName;
                    Singleton<GameManager>.Instance.Teacher = classinfo.teacher;
                    Singleton<GameManager>.Instance.Type = classinfo.typeName;
                    OpenUIWindow(WindowName.VideoListWindow.ToString());
                    
                }
            });
            //默认设置为没有选中
            obj.GetComponent<Toggle>().isOn = false;
        }

        if (VideoClassList.Count > 0)
        {
            // Cover pictures load into classDic; the callback pairs classItems[i] with
            // VideoClassList[i], so only this call's rows get sprites.
            VideoClassDownload.GetInstance().LoadVideoClassPic(VideoClassList,
                VideoClassDownload.GetInstance().classDic, delegate
                {
                    for (int i = 0; i < classItems.Count; i++)
                    {
                        VideoClassInfo item = VideoClassList[i];
                        if (VideoClassDownload.GetInstance().classDic.ContainsKey(item.videoClassId))
                        {
                            classItems[i].transform.Find("Image").GetComponent<Image>().sprite = VideoClassDownload
                                .GetInstance().classDic[item.videoClassId];
                        }

                    }
                });
        }
    }


    #endregion
}
