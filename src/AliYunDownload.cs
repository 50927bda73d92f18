using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Downloader and local storage paths. The remote manifest <downloadBase>version.xml lists files
/// ("bundles/androiddan", "midi/201.mid" ...) with a version each; the versions already fetched
/// are kept in a local copy of that file, so only missing or changed files are downloaded.
/// Downloads run on the thread pool; their end is handed to the main thread through
/// ConnectCAndUnity (OnCompleteDownload + handle).
/// </summary>
public class AliYunDownload : Singleton<AliYunDownload>
{
    private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    private const string apkName = "apk/game.apk";

    public string androidRoot;
    public string assetRoot;
    public string effectFilePathLocal;
    public string midiFilePathLocal;
    public string oggFilePathLocal;
    public string RolePicPath;
    public string apkPath;
    public string userInfoPath;
    public string voiceSetPath;
    public Text outPut;
    // Written by the download thread, read by the windows' Update.
    public int CurrentIndex;
    public int UpdateCount;
    public float downloadProgress;

    // Replaced as a whole by ReadNetXmlInfo, read on the main thread.
    private List<string> remoteOrder = new List<string>();
    private Dictionary<string, string> remoteFiles = new Dictionary<string, string>();
    private HashSet<string> remoteVideos = new HashSet<string>();
    private readonly Dictionary<string, string> localFiles = new Dictionary<string, string>();
    private readonly List<string> downloadList = new List<string>();
    private string status = string.Empty;

    /// <summary>
    /// Second line of <androidRoot>LorbeTra/ip.txt, e.g. "http://127.0.0.1:8089/download/".
    /// </summary>
    public string DownloadBase
    {
        get
        {
            string path = androidRoot + "LorbeTra/ip.txt";
            string[] lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];
            string address = lines.Length > 1 ? lines[1].Trim() : string.Empty;
            return address.Length == 0 || address.EndsWith("/") ? address : address + "/";
        }
    }

    private string LocalVersionPath
    {
        get { return assetRoot + "version.xml"; }
    }

    /// <summary>
    /// Download folders on shared storage, e.g. "/storage/emulated/0/ValdeDorMoFang".
    /// </summary>
    public void AssetFilePathInit(string dir)
    {
        assetRoot = dir + "/";
        effectFilePathLocal = assetRoot + "Effect/";
        midiFilePathLocal = assetRoot + "Midi/";
        oggFilePathLocal = assetRoot + "Ogg/";
        RolePicPath = assetRoot + "Role/";
        apkPath = assetRoot + "Apk/game.apk";
    }

    /// <summary>
    /// Private settings files in the app folder (persistentDataPath).
    /// </summary>
    public void SetFilePathInit(string dir)
    {
        userInfoPath = dir + "/userInfo.txt";
        voiceSetPath = dir + "/voiceSet.txt";
    }

    /// <summary>
    /// Fetches and reads the remote manifest and the local copy, then calls onDone on the main
    /// thread. A network or HTTP error queues ResultType.error instead.
    /// </summary>
    public void ReadNetXmlInfo(Action onDone)
    {
        string url = DownloadBase + "version.xml";
        status = "version.xml";
        Task task = Task.Run(async () =>
        {
            byte[] data = await Fetch(url, 0, 1);
            if (data == null)
            {
                throw new FileNotFoundException("no manifest at " + url);
            }
            List<string> order = new List<string>();
            Dictionary<string, string> files = new Dictionary<string, string>();
            HashSet<string> videos = new HashSet<string>();
            ReadManifest(new XmlFile(new MemoryStream(data)), order, files, videos);
            Dictionary<string, string> local = new Dictionary<string, string>();
            if (File.Exists(LocalVersionPath))
            {
                ReadManifest(new XmlFile(LocalVersionPath), new List<string>(), local, null);
            }
            remoteOrder = order;
            remoteFiles = files;
            remoteVideos = videos;
            lock (localFiles)
            {
                localFiles.Clear();
                foreach (KeyValuePair<string, string> pair in local)
                {
                    localFiles[pair.Key] = pair.Value;
                }
            }
        });
        Finish(task, onDone);
    }

    private static void ReadManifest(XmlFile doc, List<string> order, Dictionary<string, string> files, HashSet<string> videos)
    {
        foreach (XmlNode node in doc.GetNodeList("version/files"))
        {
            XmlElement element = node as XmlElement;
            if (element != null && element.HasAttribute("name") && !files.ContainsKey(element.GetAttribute("name")))
            {
                order.Add(element.GetAttribute("name"));
                files[element.GetAttribute("name")] = element.GetAttribute("version");
            }
        }
        XmlNode videoNode = doc.FindNode("version/videos");
        if (videos != null && videoNode != null)
        {
            foreach (XmlNode node in videoNode.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null)
                {
                    videos.Add(element.GetAttribute("songId"));
                }
            }
        }
    }

    /// <summary>
    /// Queues every manifest file that is missing locally or whose version differs from the local
    /// copy (bundles and the songs' media listed there).
    /// </summary>
    public bool IsUpdateEffect()
    {
        downloadList.Clear();
        foreach (string name in remoteOrder)
        {
            if (IsStale(name))
            {
                downloadList.Add(name);
            }
        }
        return downloadList.Count > 0;
    }

    /// <summary>
    /// Queues the chosen song's media: the .mid when missing or outdated, with the .ogg beside it
    /// (absent on the server = no audio); a listed .ogg alone when only it is outdated.
    /// </summary>
    public bool IsUpdateVoice()
    {
        string id = Singleton<GameManager>.Instance.chooseSongInfo.songId.ToString();
        string midi = "midi/" + id + ".mid";
        string ogg = "ogg/" + id + ".ogg";
        downloadList.Clear();
        bool midiStale = IsStale(midi);
        if (midiStale)
        {
            downloadList.Add(midi);
        }
        if (midiStale || (remoteFiles.ContainsKey(ogg) && IsStale(ogg)))
        {
            downloadList.Add(ogg);
        }
        return downloadList.Count > 0;
    }

    private bool IsStale(string name)
    {
        string remote;
        string local;
        remoteFiles.TryGetValue(name, out remote);
        lock (localFiles)
        {
            localFiles.TryGetValue(name, out local);
        }
        return !File.Exists(LocalPath(name)) || (remote != null && remote != local);
    }

    /// <summary>
    /// Adds the update package to the queue; it lands at apkPath.
    /// </summary>
    public void AddDownloadApkInfo()
    {
        if (!downloadList.Contains(apkName))
        {
            downloadList.Add(apkName);
        }
    }

    /// <summary>
    /// Downloads the queued files one after another (CurrentIndex of UpdateCount,
    /// downloadProgress 0..1 over all), then calls onComplete on the main thread. A file the
    /// server does not have (404) is skipped; a network error stops and queues ResultType.error.
    /// </summary>
    public void DownLoadAsset(Action onComplete)
    {
        string[] list = downloadList.ToArray();
        downloadList.Clear();
        string address = DownloadBase;
        UpdateCount = list.Length;
        CurrentIndex = 0;
        downloadProgress = 0;
        Task task = Task.Run(async () =>
        {
            for (int i = 0; i < list.Length; i++)
            {
                CurrentIndex = i + 1;
                status = list[i];
                byte[] data = await Fetch(address + list[i], i, list.Length);
                if (data != null)
                {
                    Save(list[i], data);
                }
            }
            downloadProgress = 1;
        });
        Finish(task, onComplete);
    }

    private void Save(string name, byte[] data)
    {
        string path = LocalPath(name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, data);
        string version;
        if (!remoteFiles.TryGetValue(name, out version))
        {
            return;
        }
        XmlDocument doc = new XmlDocument();
        XmlElement files = doc.CreateElement("files");
        doc.AppendChild(doc.CreateElement("version")).AppendChild(files);
        lock (localFiles)
        {
            localFiles[name] = version;
            foreach (KeyValuePair<string, string> pair in localFiles)
            {
                XmlElement file = doc.CreateElement("file");
                file.SetAttribute("name", pair.Key);
                file.SetAttribute("version", pair.Value);
                files.AppendChild(file);
            }
        }
        Directory.CreateDirectory(assetRoot);
        doc.Save(LocalVersionPath);
    }

    /// <summary>
    /// GET url; null on 404. Progress counts this file as number index of count.
    /// </summary>
    private async Task<byte[]> Fetch(string url, int index, int count)
    {
        using (HttpResponseMessage response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
        {
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }
            response.EnsureSuccessStatusCode();
            long total = response.Content.Headers.ContentLength ?? 0;
            using (Stream stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
            using (MemoryStream memory = new MemoryStream())
            {
                byte[] buffer = new byte[65536];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
                {
                    memory.Write(buffer, 0, read);
                    float part = total > 0 ? (float)memory.Length / total : 0f;
                    downloadProgress = (index + part) / count;
                }
                downloadProgress = (index + 1f) / count;
                return memory.ToArray();
            }
        }
    }

    /// <summary>
    /// Waits on the main thread for the task, showing its file in outPut, then hands the result to
    /// ConnectCAndUnity.
    /// </summary>
    private void Finish(Task task, Action onDone)
    {
        ConnectCAndUnity connect = ConnectCAndUnity.GetInstance();
        connect.StartCoroutine(WaitTask(connect, task, onDone));
    }

    private IEnumerator WaitTask(ConnectCAndUnity connect, Task task, Action onDone)
    {
        while (!task.IsCompleted)
        {
            if (outPut != null)
            {
                outPut.text = status;
            }
            yield return null;
        }
        if (task.IsFaulted)
        {
            Debug.LogError(task.Exception.GetBaseException());
            connect.handle.Enqueue(ResultType.error);
        }
        else
        {
            connect.OnCompleteDownload = () =>
            {
                if (onDone != null)
                {
                    onDone();
                }
            };
            connect.handle.Enqueue(ResultType.dowanload);
        }
    }

    /// <summary>
    /// Local file for a manifest name: bundles/ → effectFilePathLocal, midi/ → midiFilePathLocal,
    /// ogg/ → oggFilePathLocal, role/ → RolePicPath, the APK → apkPath.
    /// </summary>
    private string LocalPath(string name)
    {
        int slash = name.IndexOf('/');
        string file = name.Substring(slash + 1);
        switch (slash < 0 ? string.Empty : name.Substring(0, slash))
        {
            case "bundles":
                return effectFilePathLocal + file;
            case "midi":
                return midiFilePathLocal + file;
            case "ogg":
                return oggFilePathLocal + file;
            case "role":
                return RolePicPath + file;
            case "apk":
                return apkPath;
            default:
                return assetRoot + name;
        }
    }

    /// <summary>
    /// Whether a song's media file is on disk: "201.mid" in midiFilePathLocal, "201.ogg" in
    /// oggFilePathLocal.
    /// </summary>
    public bool IsExistSongFile(string fileName)
    {
        string ext = Path.GetExtension(fileName).ToLower();
        string dir = ext == ".mid" ? midiFilePathLocal : ext == ".ogg" ? oggFilePathLocal : effectFilePathLocal;
        return File.Exists(dir + fileName);
    }

    /// <summary>
    /// Whether the manifest lists a video for the chosen song.
    /// </summary>
    public bool CheckVideoExist()
    {
        return remoteVideos.Contains(Singleton<GameManager>.Instance.chooseSongInfo.songId.ToString());
    }
}
