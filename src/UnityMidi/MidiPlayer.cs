/*
 * A Unity singleton component that loads a SoundFont bank and MIDI files with coroutines and
 * drives a sequencer and synthesizer. OnAudioFilterRead streams the rendered samples into the
 * AudioSource. Update tracks playback time separately from the audio, using the wall clock, and
 * lastCurrentTime carries the offset across pauses and seeks. After a MIDI load, the sequencer's
 * drum event list is captured, and AnalysisProMidi sends those events to MusicScoreAnalysis and
 * AboutMidi and then clears the list. Callers should wait for the LoadMidiData callback before
 * they play or analyse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using AudioSynthesis.Bank;
using AudioSynthesis.Midi;
using AudioSynthesis.Sequencer;
using AudioSynthesis.Synthesis;
 
namespace UnityMidi {

    [RequireComponent(typeof(AudioSource))]
	public class MidiPlayer : MonoBehaviour {

        public int CurrentTime
        {
            get
            {
                return currentTime;
            }
        }

        public int TotalTime
        {
            get
            {
                return sequencer.EndTime;
            }
        }

        public double Tempo
        {
            get
            {
                // Tempo returns -1 while the list is empty, which holds before a load finishes and
                // after AnalysisProMidi clears it.
                double tmpTempo = -1;
                if (midiInfoList.Count > 0)
                {
                    tmpTempo = midiInfoList[0].speed;
                }
                return tmpTempo;
            }
        }

        public bool IsPlaying
        {
            get
            {
                return sequencer.IsPlaying;
            }
        }

        public bool IsReadyPlaying
        {
            get
			{
                return sequencer.IsReady;
			}
        }

        /// <summary>
        /// The first call builds a root object that persists across scenes, with a child object
        /// named "MidiPlayer". AddComponent runs Awake on it at once, and RequireComponent supplies
        /// the AudioSource.
        /// </summary>
        public static MidiPlayer GetInstance()
        {
            if (instance == null)
            {
                var gameObject = new GameObject("MidiTool");
                DontDestroyOnLoad(gameObject);
                var soundObj = new GameObject("MidiPlayer");
                soundObj.transform.parent = gameObject.transform;
                instance = soundObj.AddComponent<MidiPlayer>();
                AndroidInterface.GetInstance(gameObject);
            }
            return instance;
        }

        public void Awake()
        {
            // This overrides the field's initial value of 1 before the synthesizer is built with
            // it.
            this.channel = 2;
            midiInfoList = new List<DrumMidiData>();
            this.audioSource = base.GetComponent<AudioSource>();
            this.synthesizer = new Synthesizer(sampleRate, channel, bufferSize, 1);
            this.sequencer = new MidiFileSequencer(synthesizer);
            // The bank loads asynchronously, so the synthesizer has no bank until the coroutine's
            // callback runs.
            this.LoadBankData(Application.streamingAssetsPath + "/SoundFont.sf2");
            currentTime = 0;
            lastCurrentTime = 0;
        }

		public void LoadMidiData(string filePath, int tempo, Action action = null)
		{
            // PlayMidi recomputes the mute state, so this value only lasts until playback starts.
            isMute = true;
            midiInfoList.Clear();
            StreamingAssetResouce source = new StreamingAssetResouce();
            source.streamingAssetPath = "file:///" + filePath;
            Debug.LogError("midiPath=" + filePath + "  tempo=" + tempo);

            StartCoroutine(LoadData(source, () =>
            {
                // This runs only after the file bytes have arrived, because MidiFile is built from
                // source.content.
                this.LoadMidi(new MidiFile(source), tempo);
                midiInfoList = sequencer.DrumMidiDataList;
                if (action != null)
                {
                    action();
                }
            }));
		}

        public void SetMidiVoice(bool param)
        {
            isMute = param;
        }

        public void PlayMidi()
        {
            // Mute is decided here from whether the recorded song file exists, overriding any
            // earlier SetMidiVoice call.
            string oggPath = Singleton<AliYunDownload>.Instance.oggFilePathLocal + Singleton<GameManager>.Instance.chooseSongInfo.songId + ".ogg";
            if (FileTool.IsExistFile(oggPath))
            {
                isMute = true; //如果有歌曲资源 关闭Midi音效
            }
            else
            {
                isMute = false; //如果没资源 则要开启 否则没声音
            }
            if (isMute)
            {
                sequencer.MuteAllChannels();
            }
            else
            {
                sequencer.UnMuteAllChannels();
            }
            isCanTime = true;
            // Restarting the wall-clock base makes Update count from this moment, with any saved
            // lastCurrentTime added on top.
            lastTime = DateTime.Now;
            sequencer.PlaySpeed = 1.0;
            sequencer.Play();
            audioSource.Play();
        }

        public void PausePlayMidi()
        {
            if (sequencer.IsPlaying)
			{
                sequencer.Pause();
                audioSource.Pause();
                isCanTime = false;
                // The elapsed time is saved here so that PlayMidi resumes counting from this point
                // instead of from zero.
                lastCurrentTime = currentTime;
            }
        }

        public void StopPlayMidi()
        {
            sequencer.Stop();
            audioSource.Stop();
            // Both time values return to zero, so the next play counts from the start.
            currentTime = 0;
            lastCurrentTime = 0;
            isCanTime = false;
        }

        public void AnalysisFruitMidi()
        {
            AnalysisProMidi();
        }

        /// <summary>
        /// Each event is checked against independent conditions, so one event can feed several
        /// collections. Recognised drum NoteOn events go to the begin data and AboutMidi, drum
        /// NoteOff events go to the end data, NoteOn notes 0 to 7 go to unit info, note 10 goes to
        /// part info, and note 9 goes to threeInfo.
        /// </summary>
        public void AnalysisProMidi()
        {
            Singleton<MusicScoreAnalysis>.Instance.ClearMidiData();

            for (int i = 0; i < midiInfoList.Count; i++)
            {
                DrumMidiData drumData = midiInfoList[i];
                // A copy is made so that the note remapping below changes only what AboutMidi
                // receives, while MusicScoreAnalysis keeps the original note.
                DrumMidiData midiData = new DrumMidiData(drumData.index, drumData.time,
                            drumData.noteId, drumData.command,
                            drumData.speed, drumData.dynamics);

                // A value of -1 means the note is not recognised as a drum signal, and the event
                // then skips the begin, end and AboutMidi paths.
                int drumNote = (int)DrumSignalGet.FromSignal_Note(drumData.noteId);

                if (drumData.command == MidiEventTypeEnum.NoteOn
                    && drumNote != -1)
                {
                    Singleton<MusicScoreAnalysis>.Instance.AddBeginMidiData(drumData);
                    // Notes 46 and 42 are both stored in AboutMidi as 44.
                    if (drumData.noteId == 46)
                    {
                        midiData.noteId = 44;
                    }
                    if (drumData.noteId == 42)
                    {
                        midiData.noteId = 44;
                    }
                    AboutMidi.List_MidiData.Add(midiData);
                }
                if (drumData.command == MidiEventTypeEnum.NoteOff
                    && drumNote != -1)
                {
                    Singleton<MusicScoreAnalysis>.Instance.AddEndMidiData(drumData);
                }
                if (drumData.command == MidiEventTypeEnum.NoteOn
                    && (drumData.noteId <= 7 && drumData.noteId > -1))
                {
                    Singleton<MusicScoreAnalysis>.Instance.AddUnitInfo(drumData);
                }
                if (drumData.command == MidiEventTypeEnum.NoteOn
                    && (drumData.noteId == 10))
                {
                    Singleton<MusicScoreAnalysis>.Instance.AddPartInfo(drumData);
                }
                if (drumData.command == MidiEventTypeEnum.NoteOn
                    && (drumData.noteId == 9))
                {
                    Singleton<MusicScoreAnalysis>.Instance.threeInfo.Add(drumData);
                }
            }
            // After this, a second call does nothing until another MIDI load fills the list again.
            midiInfoList.Clear();
        }

        #region Load From File
        private void LoadBankData(string filePath,Action action = null)
        {
            StreamingAssetResouce source = new StreamingAssetResouce();
            source.streamingAssetPath = filePath;
            StartCoroutine(LoadData(source, () =>
            {
                this.LoadBank(new PatchBank(source));
                if (action != null)
                {
                    action();
                }
            }));
        }

        /// <summary>
        /// The coroutine waits for the download, copies the bytes into source.content and frees the
        /// WWW object. The callback runs last, so the loaders can read the content.
        /// </summary>
        private IEnumerator LoadData(StreamingAssetResouce source,Action action)
        {
            WWW www = new WWW(source.streamingAssetPath);
            yield return www;
            source.content = www.bytes;
            www.Dispose();
            action();
        }
        #endregion


        private void LoadBank(PatchBank bank)
        {
            this.bank = bank;
            // The current bank is unloaded before the new one is loaded.
            this.synthesizer.UnloadBank();
            this.synthesizer.LoadBank(bank);
        }

        private void LoadMidi(MidiFile midi, int tempo)
        {
            this.midi = midi;
            // The sequencer is stopped before its MIDI is unloaded, so it is never playing without
            // a loaded file.
            this.sequencer.Stop();
            this.sequencer.UnloadMidi();
            this.sequencer.LoadMidi(midi, tempo);
        }

		/// <summary>
		/// Fills Unity's audio buffer from the synthesizer's working buffer, rendering a new block
		/// whenever the current one runs out. bufferHead lasts across calls, so leftover samples
		/// carry over. For example, with 300 samples left and 2048 wanted, it copies 300, renders a
		/// block, then copies the remaining 1748.
		/// </summary>
		private void OnAudioFilterRead(float[] data, int channel)
		{
			int bufferCount;
			for(int i = 0; i < data.Length; i += bufferCount)
			{
				if(this.currentBuffer == null || bufferHead >= this.currentBuffer.Length)
				{
                    // Events are queued before the block is rendered, so they take effect within
                    // that block.
                    sequencer.FillMidiEventQueue();
                    synthesizer.GetNext();
                    currentBuffer = synthesizer.WorkingBuffer;
                    bufferHead = 0;
				}
				// The copy size is whichever is smaller: what is left in the block or what space
				// is left in the output.
				bufferCount = Mathf.Min(this.currentBuffer.Length-bufferHead, data.Length-i);
				Array.Copy(this.currentBuffer, bufferHead, data, i, bufferCount);
				bufferHead = bufferHead+bufferCount;
			}
		}


        public void ResetTime(int ms)
        {
            // The sequencer's event index is reset 0.1 seconds later through Invoke, which finds
            // the method by its name string, so renaming that method breaks this call. The time
            // offset and clock base are set at once.
            Invoke("ReSetMidiPlayTime", 0.1f);
            lastCurrentTime = ms;
            lastTime = DateTime.Now;
            AudioManager.GetInstance().ABDanAudio();
        }

        void ReSetMidiPlayTime()
        {
            sequencer.ResetEventIndex();
        }

        
        private void Update()
        {
            // currentTime is the time elapsed since lastTime plus the saved offset. For example,
            // 1200 ms after resuming from 5000, it reads 6200.
            if (isCanTime)
            {
                currentTime = (int)(DateTime.Now - lastTime).TotalMilliseconds;
                if (lastCurrentTime != 0)
                {
                    currentTime += lastCurrentTime;
                }
            }
        }
		
		/// <summary>
		/// Awake replaces this value with 2 before the synthesizer uses it.
		/// </summary>
		private int channel = 1;
		private int sampleRate = 44100;
		private int bufferSize = 1024;

        private static MidiPlayer instance;
        private PatchBank bank;
        private MidiFile midi;
        
        private Synthesizer synthesizer;
        private AudioSource audioSource;
        private MidiFileSequencer sequencer;
        private StreamingAssetResouce bankSource;
        private bool isMute = true;

        private int currentTime;
        private List<DrumMidiData> midiInfoList;
        /// <summary>
        /// The read position in currentBuffer, shared between successive OnAudioFilterRead calls.
        /// </summary>
        private int bufferHead;
        private float[] currentBuffer;

        private bool isCanTime = false;
        private DateTime lastTime;
        /// <summary>
        /// The saved playback offset in milliseconds, set by pause and seek and added in Update.
        /// </summary>
        public int lastCurrentTime;
	}
}
