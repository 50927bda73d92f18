/*
 * Reads drum hits from every Windows MIDI input device through winmm and feeds them to the game.
 * Connect opens and starts each device with MidiProc as the callback. MidiProc keeps only
 * channel-10 note-ons of mapped notes, converts each through DrumSignalGet.FromSignal and enqueues
 * it in a shared static queue under a lock. FixedUpdate dequeues one entry per step and hands it
 * to MusicGameManager.HitDrumSignal. During setup started by SetUserDevice, the device of the next
 * accepted hit becomes the user device and every other open device goes into chanDevice, while
 * Update reconnects every five seconds of play to drop devices that no longer start.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

public class DrumSignalSource : MonoBehaviour
{
    //存储drum id和clicktime的队列
    protected class DrumInfoFromDevice
    {
        public DrumSignal drumSignal;
        public double time;

        public DrumInfoFromDevice(DrumSignal drSignal, double clickTime)
        {
            drumSignal = drSignal;
            time = clickTime;
        }
        public DrumInfoFromDevice(DrumSignal drSignal)
        {
            drumSignal = drSignal;
        }
        public DrumInfoFromDevice()
        {
        }
    }
    /// <summary>
    /// Created in Awake. The winmm callback enqueues into it and FixedUpdate dequeues from it, and
    /// both lock on it. Connect and ClearDeviceMidiInfo also lock it, so Awake must have run before
    /// either is called.
    /// </summary>
    private static Queue<DrumInfoFromDevice> drumSignalList;
    //设置电鼓信号识别时的回调
    private static Action devAction = null;
    //是否开始设置标志
    private static bool isSetDev = false;
    //是否获取到标志
    private static bool isGetDevInfo = false;

    //midi设备数量
    private int midiDeviceCount = 0;
    //是否是对战模式
    private static bool isPlayPk = false;

    //判断进入学唱界面，是否需要设置识别电鼓模式下的两个dev的关系
    public bool isNeedSetDev = false;

    //设置identifyingDrumDevice识别时的设备数量异常回调
    Action devExeption;
    // 是否显示点击鼓时object的击打效果
    private static bool disPlayClickDrum = false;

    #region GetInstance
    private static DrumSignalSource instance = null;

    /// <summary>
    /// Returns the existing component, or creates a new GameObject under par when none exists yet.
    /// Awake also assigns instance, so a component already placed in a scene becomes the instance
    /// too.
    /// </summary>
    public static DrumSignalSource GetInstance(GameObject par = null)
    {
        if (instance == null)
        {
            GameObject obj = new GameObject("DrumSignalSource");
            if (par != null)
            {
                obj.transform.parent = par.transform;
            }
            instance = obj.AddComponent<DrumSignalSource>();
        }
        return instance;
    }

    #endregion

    #region dll
    private class Input_Device
    {
        public Input_Device() { }
        /// <summary>
        /// The value is queried on each access, so the loop in Connect rereads the device count on
        /// every iteration.
        /// </summary>
        public static int Count
        {
            get
            {
                return NativeMethods.midiInGetNumDevs();
            }
        }

        private static bool Close(IntPtr param)
        {
            if (param == IntPtr.Zero)
            {
                return false;
            }
            // 关闭由 hMidiIn 指定的 MIDI 输入设备。
            return NativeMethods.midiInClose(param) == 0;
        }

        /// <summary>
        /// Registers MidiProc as a function callback with no instance data. The handle is passed
        /// out even when the open fails, and Connect checks it against IntPtr.Zero separately.
        /// </summary>
        private static bool Open(int id, out IntPtr objParam)
        {
            IntPtr hMidiIn = IntPtr.Zero; //for each open device 
            bool opened = false;
            opened = NativeMethods.midiInOpen(out hMidiIn, id, midiInProc, IntPtr.Zero, NativeMethods.CALLBACK_FUNCTION) == NativeMethods.MMSYSERR_NOERROR;
            objParam = hMidiIn;
            return opened;
        }

        private static bool Start(IntPtr param)
        {
            if (param == IntPtr.Zero)
            {
                return false;
            }
            //该函数开始 MIDI 输入。 
            return NativeMethods.midiInStart(param) == 0;
        }

        private static bool Stop(IntPtr param)
        {
            if (param == IntPtr.Zero)
            {
                return false;
            }

            return NativeMethods.midiInStop(param) == 0;
        }


        /// <summary>
        /// Held in a static field so the delegate given to native code stays referenced and cannot
        /// be collected by the garbage collector while winmm may still call it.
        /// </summary>
        private static NativeMethods.MidiInProc midiInProc = new NativeMethods.MidiInProc(MidiProc);

        /// <summary>
        /// Every handle recorded by Connect. Entries leave this list only when the probe in Connect
        /// fails to start them.
        /// </summary>
        public static List<IntPtr> midiDevice = new List<IntPtr>();
        // 非识别鼓的设备
        public static Dictionary<IntPtr, int> chanDevice = new Dictionary<IntPtr, int>();
        /// <summary>
        /// Handle of the player's own kit. chanDevice holds the other devices, keyed by handle,
        /// each with the value 0.
        /// </summary>
        public static IntPtr userDevice = IntPtr.Zero;
        public static void Connect()//连接鼓设备
        {
            bool userFound = false;
            bool chanFound = false;
            // First pass: opens each index and starts it. A non-zero handle is recorded even if it
            // fails to start, so the probe below can weed it out.
            for (int i = 0; i < Count; i++)
            {
                bool opened = false;
                IntPtr hMidiIn = IntPtr.Zero;
                opened = Open(i, out hMidiIn);
                if (hMidiIn != IntPtr.Zero)
                {
                    midiDevice.Add(hMidiIn); //所有打开的设备都收集到一个List中 方便管理 
                }
                if (opened)
                {
                    Start(hMidiIn);
                }
            }
            List<IntPtr> lostDevices = new List<IntPtr>();
            lock (drumSignalList)
            {
                drumSignalList.Clear();
            }
            // Probe: a device counts as present only if Start succeeds, after which it is stopped
            // and started again. Along the way the loop notes whether the stored user device and
            // any chanDevice entry are among the live handles.
            for (int i = 0; i < midiDevice.Count; i++)
            {
                bool started = Start(midiDevice[i]);
                if (started)
                {
                    Stop(midiDevice[i]);
                    if (userDevice != IntPtr.Zero && userDevice == midiDevice[i])
                    {
                        userFound = true;
                    }
                    if (chanDevice.Count > 0 && chanDevice.ContainsKey(midiDevice[i]))
                    {
                        chanFound = true;
                    }
                    Start(midiDevice[i]);
                }
                else
                {
                    // A failing device loses its chanDevice entry and is set aside, then stopped,
                    // closed and removed after the loop, so midiDevice is not changed while it is
                    // being indexed.
                    if (chanDevice.Count > 0 && chanDevice.ContainsKey(midiDevice[i]))
                    {
                        chanDevice.Remove(midiDevice[i]);
                    }
                    lostDevices.Add(midiDevice[i]);
                }
            }
            for (int i = 0; i < lostDevices.Count; i++)
            {
                Stop(lostDevices[i]);
                Close(lostDevices[i]);
                midiDevice.Remove(lostDevices[i]);
            }
            lostDevices.Clear();
            // Repairs a half-lost assignment. If only the user device survived, every other live
            // handle becomes a chanDevice entry. If only chanDevice entries survived, a handle
            // outside them becomes the user device, and with several such handles the last one in
            // the list wins. When both or neither were found, the assignment is left as it is.
            for (int i = 0; i < midiDevice.Count; i++)
            {
                if (userFound && !chanFound && midiDevice[i] != userDevice)
                {
                    chanDevice.Add(midiDevice[i], 0);
                }
                if (!userFound && chanFound && !chanDevice.ContainsKey(midiDevice[i]))
                {
                    userDevice = midiDevice[i];
                }
            }
        }
        /// <summary>
        /// Close device
        /// </summary>
        public static void DisConnect()
        {
            // Stops and closes every recorded handle; the list itself keeps its entries.
            for (int i = 0; i < midiDevice.Count; i++)
            {
                IntPtr hMidiIn = midiDevice[i];

                Stop(hMidiIn);
                Close(hMidiIn);
            }
        }

        //当设备接受鼓数据回调函数 
        private static void MidiProc(IntPtr hMidiIn, uint wMsg, IntPtr dwInstance, uint dwParam1, uint dwParam2)
        {
            try
            {
                // MIM_DATA
                if (wMsg == 0x3C3)
                {
                    // Short message layout: the low byte is status and channel, the next byte is
                    // the note number, the third the velocity.
                    dwParam1 &= 0xFFFFFF;

                    // Worked example: dwParam1 0x00642699 gives status 0x99, note 0x26 (38),
                    // channel 9 and velocity 0x64 (100). Under module 1 that becomes SNARE and
                    // passes the filter below.
                    uint status = 0;
                    uint note = 0;

                    status = (dwParam1) & 0xff;
                    note = (dwParam1 >> 8) & 0xff;

                    uint ChannelNumber = (dwParam1) & 0xf;
                    uint velocity = (dwParam1 >> 16) & 0xff;
                    DrumSignal ds = DrumSignalGet.FromSignal((int)note);
                    if (DrumSignalSource.isPlayPk)
                    {
                        if (hMidiIn == userDevice)
                        {
                            ds = DrumSignalGet.FromSignal((int)note);
                        }
                        else
                        {
                            ds = DrumSignalGet.FromSignal((int)note);
                        }
                    }
                    // Low nibble 9 is MIDI channel 10, the percussion channel; only note-ons (high
                    // nibble 9) of mapped drum notes with a velocity above 0 go further.
                    if (ds != DrumSignal.None && ChannelNumber == 9 && (status & 0xf0) == 0x90 && velocity > 0)
                    {
                        // One-shot: the first accepted hit after SetUserDevice makes its device
                        // the user device and every other open device a chanDevice entry. Clearing
                        // isSetDev leaves later hits from changing the assignment.
                        if (isSetDev)
                        {
                            isSetDev = false;
                            userDevice = IntPtr.Zero;
                            chanDevice.Clear();
                            userDevice = hMidiIn;
                            for (int i = 0; i < midiDevice.Count; i++)
                            {
                                if (midiDevice[i] != userDevice)
                                {
                                    chanDevice.Add(midiDevice[i], 0);
                                }
                            }
                            isGetDevInfo = true;
                        }
                        // Hits are queued only during play, or while setup shows click feedback.
                        // Otherwise they are dropped here.
                        if (AboutMidi.Midi_State == EMidiState.Play || disPlayClickDrum)
                        {
                            DrumInfoFromDevice dInfo = new DrumInfoFromDevice(ds);
                            AddDeviceDrumInfo(dInfo);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }

    internal static class NativeMethods
    {
        internal delegate void MidiInProc(IntPtr hMidiIn, uint wMsg, IntPtr dwInstance, uint dwParam1, uint dwParam2);

        //该函数返回系统中的 MIDI 输入 devices 的数量。
        [DllImport("winmm.dll")]
        internal static extern int midiInGetNumDevs();

        //该函数关闭由 hMidiIn 指定的 MIDI 输入设备。如果 MIDI 输入缓冲区中有挂起的系统独占缓冲区，则会关闭设备失败。
        [DllImport("winmm.dll")]
        internal static extern int midiInClose(IntPtr hMidiIn);

        //该函数打开给定的 MIDI 输入设备以进行记录。
        [DllImport("winmm.dll")]
        internal static extern int midiInOpen(out IntPtr lphMidiIn, int uDeviceID, MidiInProc dwCallback, IntPtr dwCallbackInstance, int dwFlags);

        //该函数开始 MIDI 输入。
        [DllImport("winmm.dll")]
        internal static extern int midiInStart(IntPtr hMidiIn);

        //该函数停止 MIDI 输入。
        [DllImport("winmm.dll")]
        internal static extern int midiInStop(IntPtr hMidiIn);

        //该常量指定调用成功。
        internal const int MMSYSERR_NOERROR = 0;
        //该常量指定 dwCallback 是可调用函数的过程地址。
        internal const int CALLBACK_FUNCTION = 0x00030000; //dwCallback is a FARPROC

    }
    #endregion
    /// <summary>
    /// Reads and writes a static flag, so setting it through any reference affects the callback for
    /// every device.
    /// </summary>
    public bool IsPlayPK
    {
        get
        {
            return isPlayPk;
        }
        set
        {
            isPlayPk = value;
        }
    }

    //设置设备时收到的数据异常回调
    public void DeviceCountExeptionSet()
    {
        deviceCountException = false;
    }
    //设置设备时收到的数据异常回调
    public void DeviceCountExeption(Action action = null)
    {
        // Stores the callback and raises the flag; DeviceCountExeptionSet lowers the flag again.
        devExeption = action;
        deviceCountException = true;
    }

    //设置完设备回调
    public void SetDeviceComplete()
    {
        // Ends setup: hits outside play are no longer queued, and any hits collected during setup
        // are discarded.
        isNeedSetDev = false;
        disPlayClickDrum = false;
        ClearDeviceMidiInfo();
    }

    public void SetUserDevice(Action action = null)
    {
        // Starts setup by clearing queued hits and the previous assignment. isSetDev then tells
        // MidiProc to take the next accepted hit's device as the user device. disPlayClickDrum
        // lets those hits queue even outside play.
        ClearDeviceMidiInfo();
        Input_Device.userDevice = IntPtr.Zero;
        Input_Device.chanDevice.Clear();
        isSetDev = true;
        isNeedSetDev = true;
        disPlayClickDrum = true;
        devAction = action;
    }
    //重新设置设备回调
    public void SetDeviceUnComplete()
    {
        // Drops the assignment and queued hits. Unlike SetUserDevice it leaves isSetDev alone, so
        // no new assignment is made until setup starts again.
        Input_Device.userDevice = IntPtr.Zero;
        Input_Device.chanDevice.Clear();
        disPlayClickDrum = false;
        ClearDeviceMidiInfo();
    }

    public int MidiDeviceCount
    {
        get { return midiDeviceCount; }
    }


    public void ClearDeviceMidiInfo()
    {
        lock (drumSignalList)
        {
            drumSignalList.Clear();
        }
    }

    protected static void AddDeviceDrumInfo(DrumInfoFromDevice info)
    {
        // isEnqueue is raised around the enqueue so that FixedUpdate skips that step instead of
        // blocking on the lock.
        isEnqueue = true;
        lock (drumSignalList)
        {
            drumSignalList.Enqueue(info);
        }
        isEnqueue = false;
    }

    /// <summary>
    /// Seconds left until the next reconnect in Update.
    /// </summary>
    float checkTime = 5f;
    private void Awake()
    {
        // The queue is created before Connect runs, because Connect locks and clears it.
        DontDestroyOnLoad(this);
        instance = this;
        isNeedSetDev = true;

        drumSignalList = new Queue<DrumInfoFromDevice>();

        midiDeviceCount = Input_Device.Count;
        Input_Device.Connect();
    }

    private void Update()
    {
        checkTime -= Time.deltaTime;
        // checkTime keeps falling outside play and is reset only after a reconnect, so after five
        // or more seconds outside play, the first frame of play reconnects at once.
        if (checkTime < 0f && AboutMidi.Midi_State == EMidiState.Play)
        {
            Input_Device.Connect();
            checkTime = 5f;
        }
    }


    private void CloseMidiDevice()
    {
        // Both OnDisable and OnApplicationQuit end here, so disabling the component stops and
        // closes every device as well.
        Input_Device.DisConnect();
    }

    private void OnDisable()
    {
        CloseMidiDevice();
    }
    private void OnApplicationQuit()
    {
        CloseMidiDevice();
    }
    //检测到异常时的字段
    bool deviceCountException = false;
    public bool oneDeviceEx = false;
    public bool twoDeviceEx = false;
    private void FixedUpdate()
    {
        // At most one hit is consumed per fixed step, and extra hits wait for later steps. Outside
        // play the queue is not drained, so hits queued during setup stay until something clears
        // them.
        if (drumSignalList.Count > 0 && AboutMidi.Midi_State == EMidiState.Play && !isEnqueue)
        {
            lock (drumSignalList)
            {
                objDrum = drumSignalList.Dequeue();
            }

            MusicGameManager.Instance.HitDrumSignal(objDrum.drumSignal);
        }
    }
    private static bool isEnqueue = false;
    private DrumInfoFromDevice objDrum;
}
