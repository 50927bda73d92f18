/*
 * Plays start.mp4 from the streaming assets folder whenever the window opens. OnEnable stops
 * playback and prepares the file, the prepareCompleted handler plays it and shows its texture, and
 * OnDisable makes the image transparent again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
public class BeginAnimationWindow : BaseUIWindow
{
    private VideoPlayer startAni;
    private RawImage disPlay;
    public BeginAnimationWindow()
    {
    }
    void Awake()
    {
        startAni = transform.Find("StartAni").GetComponent<VideoPlayer>();
        disPlay = transform.Find("StartAni").GetComponent<RawImage>();
        // Subscribed once in Awake, so every Prepare from OnEnable ends in Play.
        startAni.prepareCompleted += Prepared;
    }
    void OnEnable()
    {
        if (startAni!=null)
        {
            startAni.Stop();
        }       
        InitVideo();       
    }
    void InitVideo()
    {
        string fullPath = Application.streamingAssetsPath + "/start.mp4";
        startAni.url = fullPath;       
        startAni.Prepare();      
    }
    private void OnDisable()
    {
        disPlay.color = new Color(1, 1, 1,0);
        startAni.Stop();
    }
    private void Prepared(VideoPlayer player)
    {
      player.Play();        
      disPlay.texture = startAni.texture;
      disPlay.color = new Color(1f, 1f, 1f, 1f);
    }

    void Update()
    {

    }
}
