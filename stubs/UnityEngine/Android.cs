// Stand-in for the Unity engine (Android bridge: AndroidJavaClass, AndroidJavaObject): answers the activity calls src makes; every call is recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // Stand-in record of every Java call, as "Method(arg, arg)", in call order (for the player and tests).
        public static readonly List<string> Calls = new List<string>();

        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Answer(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            object value = Answer(methodName, args);
            return value is T ? (T)value : default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Call<T>(methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            object value = null;
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
            {
                value = new AndroidJavaObject("android.app.Activity");
            }
            return value is T ? (T)value : default(T);
        }

        public void Dispose()
        {
        }

        public override string ToString()
        {
            return className;
        }

        // The app's Activity answers its own methods; everything else (InstallAPK, StopSendMidi...) is only recorded.
        object Answer(string methodName, object[] args)
        {
            Calls.Add(methodName + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")");
            if (className != "android.app.Activity")
            {
                return null;
            }
            switch (methodName)
            {
                case "GetLocalMacAddressFromIp":
                    return MacAddress();
                case "DeviceCount":
                    return 1;
                case "OpenMidi":
                case "CloseMidi":
                    return "ok";
                default:
                    return null;
            }
        }

        static string MacAddress()
        {
            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();
                if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && mac.Length == 6 && mac.Any(b => b != 0))
                {
                    return string.Join(":", mac.Select(b => b.ToString("x2")));
                }
            }
            return "error";
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
