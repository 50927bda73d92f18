using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The heart on a song row (the row is named after the song). A tap collects the song or cancels
/// the collection on the server, swaps the red and white heart and shows the result in
/// CollectTipWindow; taps less than a second apart show TooOften.
/// </summary>
public class CollectClick : MonoBehaviour, IMsgSender
{
    /// <summary>
    /// GetCollectInfo type: 1 collects the song, 2 cancels the collection.
    /// </summary>
    private const int Collect = 1, Cancel = 2;
    /// <summary>
    /// Level of the collection list (MainWindow 129, the song list asked for with songState 3); a
    /// song whose collection is cancelled there leaves the CourseWindow list.
    /// </summary>
    private const int CollectLevelId = 129;
    private static float nextClickTime;

    void Start()
    {
        EventTriggerListener.Get(gameObject).onClick = go => OnCollect();
    }

    private void OnCollect()
    {
        GameManager manager = Singleton<GameManager>.Instance;
        if (Time.unscaledTime < nextClickTime)
        {
            ShowTip(CollectTip.TooOften);
            return;
        }
        nextClickTime = Time.unscaledTime + 1f;
        string rowName = transform.parent.name;
        List<SongInfoNet> songs = FindSongs(rowName, -1);
        if (songs.Count == 0)
        {
            return;
        }
        int songId = songs[0].songId;
        bool isCollect = bool.Parse(songs[0].isCollect);
        WindowName window = manager.ChooseWindowName;
        int levelId = manager.chooseSongInfo.levelId;
        MusicGameNet.GetInstance().GetCollectInfo(isCollect ? Cancel : Collect, songId, (JsonData data) =>
        {
            bool ok = data["code"].ToString() == "200" && data["message"].ToString() == "success";
            if (ok)
            {
                // Every cached copy of the song follows, so rebuilt lists show the new heart.
                foreach (SongInfoNet s in FindSongs(null, songId))
                {
                    s.isCollect = (!isCollect).ToString().ToLower();
                }
                if (this != null)
                {
                    GetComponent<Image>().sprite = Resources.Load<Sprite>(isCollect ? "Image/white" : "Image/red");
                }
                if (isCollect && window == WindowName.CourseWindow && levelId == CollectLevelId)
                {
                    this.SendEvent(WindowName.CourseWindow, "CollectDestroy", rowName);
                }
            }
            ShowTip(isCollect ? (ok ? CollectTip.CancelSuccess : CollectTip.CancelFiled)
                : (ok ? CollectTip.CollectSuccess : CollectTip.CollectFailed));
        });
    }

    /// <summary>
    /// Cached song entries (song lists and search results) with the given name or id.
    /// </summary>
    private static List<SongInfoNet> FindSongs(string songName, int songId)
    {
        GameManager manager = Singleton<GameManager>.Instance;
        List<ProxySongInfo> lists = new List<ProxySongInfo>(manager.searchInfo.Values);
        lists.AddRange(manager.songInfo.Values);
        lists.AddRange(manager.newSongInfo.Values);
        List<SongInfoNet> found = new List<SongInfoNet>();
        foreach (ProxySongInfo list in lists)
        {
            found.AddRange(list.songInfoList.FindAll(s => s.songName == songName || s.songId == songId));
        }
        return found;
    }

    private static void ShowTip(CollectTip tip)
    {
        Singleton<GameManager>.Instance.collectTip = tip;
        // Closed first so that a tip still showing is shown again with the new picture.
        UIManager.GetInstance().CloseUIWindows(WindowName.CollectTipWindow.ToString());
        UIManager.GetInstance().ShowUIWindow(WindowName.CollectTipWindow.ToString());
    }
}
