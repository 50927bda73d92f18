/*
 * Plays looping background music and a separate voice or MIDI clip on two child AudioSources of
 * one scene object, and keeps them from sounding together: starting music clears the voice clip,
 * and starting the voice stops the music. GetInstance creates the component on first use, and the
 * last music path is kept so that unmuting can restart it.
 */
using System.Collections;
using UnityEngine;
using UnityMidi;

public class AudioManager : MonoBehaviour
{
    public AudioSource _BGM;
    private AudioSource _MidAndVoice;

    private MidAndVoiceObject midAndVoiceObject;

    private static AudioManager instance= null;

    private string lastAudioPath = string.Empty;

    /// <summary>
    /// On the first call it finds the scene object by path and adds this component, whose Awake
    /// looks up the two child sources; par is applied only on that first call.
    /// </summary>
    public static AudioManager GetInstance( Transform par=null) {       
        if (instance==null) {
            GameObject go=GameObject.Find("GameStart/AudioManager");
            instance = go.AddComponent<AudioManager>();
            if (par) {
                go.transform.parent = par;
            }            
        }    
        return instance;
    }

    void Awake()
    {
        _BGM=transform.Find("BGM").GetComponent<AudioSource>();

        _MidAndVoice=transform.Find("MidAndVoice").GetComponent<AudioSource>();
        midAndVoiceObject = _MidAndVoice.GetComponent<MidAndVoiceObject>();

        

    }

    public void LoadExternalAudio(string path) {
        if (!System.IO.File.Exists(path))
        {
            Debug.Log("File is not Exists, please check you path ! path = " + path);
            return;
            
        }
        midAndVoiceObject.LoadExternalAudio(path);
    }

    public AudioSource GetAudio() {
        return _MidAndVoice;
    }

    public void SetAudioClip(AudioClip clip) {
        _MidAndVoice.clip = clip;
    }

    public bool GetAudioState() {
        return _MidAndVoice.isPlaying;
    }

    /// <summary>
    /// The path is stored even while muted, so a muted call plays nothing but still sets what
    /// ReSetBGMVolume will restart.
    /// </summary>
    public void PlayBGM (string path)
    {
        lastAudioPath = path;

        if (!_BGM.mute)
        {
            _BGM.clip = Resources.Load<AudioClip>(path);
            _BGM.mute = false;
            _BGM.loop = true;
            StopOrder();
            _BGM.Play();
        }
    }

    public void PlayLongBGM() {
        lastAudioPath = "Audio/BGM-Long";

        if (!_BGM.mute)
        {
            _BGM.clip = Resources.Load<AudioClip>("Audio/BGM-Long");
            _BGM.mute = false;
            StopOrder();
            _BGM.Play();
            // Once the long track's length has passed, PlayShort moves on to the short track,
            // which PlayBGM sets to loop.
            StartCoroutine(PlayShort());
        }
    }

    public void StopBGM() {
        _BGM.clip = null;
        _BGM.Stop();
    }

    IEnumerator PlayShort() {
        yield return new WaitForSeconds(_BGM.clip.length);

        // StopBGM clears the clip and another track changes the path, so a stop or another track
        // during the wait cancels the switch.
        if (_BGM.clip != null && lastAudioPath == "Audio/BGM-Long")
        {
            PlayBGM("Audio/BGM-Short");
        }
    }

    public void SetBGMVolume(float vol) {
        _BGM.volume = vol;  
    }

    /// <summary>
    /// Muting comes first, so any PlayBGM call before ReSetBGMVolume only records its path.
    /// </summary>
    public void MuteBGMPlayer() {

        _BGM.mute = true;
        StopBGM();
    }

    public void ReSetBGMVolume() {

        _BGM.mute = false;

        if (lastAudioPath != string.Empty) {
            PlayBGM(lastAudioPath);
        }
    }

    public void PlayOrder() {
        if (_MidAndVoice.clip != null)
        {
            _BGM.Stop();
            _MidAndVoice.Play();         
        }
        else {
            Debug.Log("These is no Audio !!!");
        }
    }

    public void PauseOrder() {
        _MidAndVoice.Pause();
    }

    /// <summary>
    /// With the clip cleared, PlayOrder logs instead of playing until a new clip is set.
    /// </summary>
    public void StopOrder() {
        _MidAndVoice.clip = null;
        _MidAndVoice.time = 0;
        _MidAndVoice.Stop();
    }

    public void ABDanAudio() {
        if (_MidAndVoice.clip != null)
        {
            // lastCurrentTime is divided by 1000 as milliseconds, so 2500 seeks the voice clip to
            // 2.5 seconds.
            _MidAndVoice.time = MidiPlayer.GetInstance().lastCurrentTime / 1000f;
        }
    }
}
