using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sits on GameStart/AudioManager/MidAndVoice beside the AudioSource that plays a song's
/// recorded backing track. LoadExternalAudio loads the .ogg into that source's clip and then
/// marks the audio side ready, which GameModeManager waits for before starting the song.
/// </summary>
public class MidAndVoiceObject : MonoBehaviour
{
    public void LoadExternalAudio(string path)
    {
        StartCoroutine(LoadAudio(path));
    }

    private IEnumerator LoadAudio(string path)
    {
        using (UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip("file://" + path, AudioType.OGGVORBIS))
        {
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                // Without the recording the song still starts; PlayOrder then finds no clip.
                Debug.LogError("Audio load failed: " + path + " " + request.error);
            }
            else
            {
                GetComponent<AudioSource>().clip = DownloadHandlerAudioClip.GetContent(request);
            }
        }
        AboutMidi.isReady_Audio = true;
    }
}
