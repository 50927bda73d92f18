using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads pictures through WWW: the player's avatar, role pictures (kept in RolePicPath, fetched
/// from <downloadBase>role/ when missing) and the heads of the mission rank list.
/// </summary>
public class ConfirmRoleDownload : MonoBehaviour, IMsgSender
{
    private static ConfirmRoleDownload instance;

    /// <summary>
    /// Rank heads by player token.
    /// </summary>
    public Dictionary<string, Sprite> headDic = new Dictionary<string, Sprite>();

    public static ConfirmRoleDownload GetInstance(Transform par = null)
    {
        if (instance == null)
        {
            GameObject obj = new GameObject("ConfirmRoleDownload");
            instance = obj.AddComponent<ConfirmRoleDownload>();
            if (par != null)
            {
                obj.transform.parent = par;
            }
        }
        return instance;
    }

    /// <summary>
    /// Downloads the avatar into userInfo.headPic and tells MainWindow ("SetHeadPic").
    /// </summary>
    public void LoadUserHeadPic(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        StartCoroutine(LoadSprite(url, null, sprite =>
        {
            if (sprite != null)
            {
                Singleton<GameManager>.Instance.userInfo.headPic = sprite;
                this.SendEvent(WindowName.MainWindow, "SetHeadPic");
            }
        }));
    }

    /// <summary>
    /// Role card pictures (photo, <id>.png) into the objects' Images, then done.
    /// </summary>
    public void LoadLocalRolePic(List<ConfirmRoleInfo> infos, List<GameObject> objs, Action done)
    {
        StartCoroutine(LoadRolePics(new List<ConfirmRoleInfo>(infos), objs, false, done));
    }

    /// <summary>
    /// Role display pictures (photoDisplay, <id>w.png) into the objects' Images (none: only make
    /// sure they are stored locally), then done.
    /// </summary>
    public void LoadLocalRoleDisplayPic(List<ConfirmRoleInfo> infos, Action done, List<GameObject> objs)
    {
        StartCoroutine(LoadRolePics(new List<ConfirmRoleInfo>(infos), objs, true, done));
    }

    /// <summary>
    /// Each ranked player's head (ConfirmRankInfo.head) into headDic under the player's token.
    /// </summary>
    public void LoadRankRolePic(List<ConfirmRankInfo> infos, Action done)
    {
        StartCoroutine(LoadRankPics(new List<ConfirmRankInfo>(infos), done));
    }

    private IEnumerator LoadRankPics(List<ConfirmRankInfo> infos, Action done)
    {
        foreach (ConfirmRankInfo info in infos)
        {
            if (string.IsNullOrEmpty(info.head) || info.token == null)
            {
                continue;
            }
            Sprite sprite = null;
            yield return StartCoroutine(LoadSprite(info.head, null, s => sprite = s));
            if (sprite != null)
            {
                headDic[info.token] = sprite;
            }
        }
        if (done != null)
        {
            done();
        }
    }

    private IEnumerator LoadRolePics(List<ConfirmRoleInfo> infos, List<GameObject> objs, bool display, Action done)
    {
        for (int i = 0; i < infos.Count; i++)
        {
            ConfirmRoleInfo info = infos[i];
            string url = display ? info.photoDisplay : info.photo;
            string savePath = null;
            // A known role is read from RolePicPath, or fetched into it; otherwise the address
            // given (a local file or the server's URL) is read as it is.
            if (info.id > 0 && (url == null || !url.StartsWith("file:")))
            {
                string local = Singleton<AliYunDownload>.Instance.RolePicPath + info.id + (display ? "w.png" : ".png");
                if (File.Exists(local))
                {
                    url = "file:///" + local;
                }
                else
                {
                    url = Singleton<AliYunDownload>.Instance.DownloadBase + "role/" + info.id + (display ? "w.png" : ".png");
                    savePath = local;
                }
            }
            if (string.IsNullOrEmpty(url))
            {
                continue;
            }
            Sprite sprite = null;
            yield return StartCoroutine(LoadSprite(url, savePath, s => sprite = s));
            Image image = sprite != null && objs != null && i < objs.Count && objs[i] != null ? objs[i].GetComponent<Image>() : null;
            if (image != null)
            {
                image.sprite = sprite;
            }
        }
        if (done != null)
        {
            done();
        }
    }

    /// <summary>
    /// WWW → sprite (null on failure); the bytes are stored at savePath when given.
    /// </summary>
    private IEnumerator LoadSprite(string url, string savePath, Action<Sprite> done)
    {
        WWW www = new WWW(url);
        yield return www;
        Sprite sprite = null;
        if (string.IsNullOrEmpty(www.error) && www.bytes.Length > 0)
        {
            if (savePath != null)
            {
                FileTool.CreateFile(savePath, www.bytes);
            }
            Texture2D texture = www.texture;
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
        else
        {
            Debug.LogError("picture not loaded: " + url + " " + www.error);
        }
        www.Dispose();
        done(sprite);
    }
}
