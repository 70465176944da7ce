// Stand-in for UnityEngine's device and platform API: Application, Debug, PlayerPrefs, Screen,
// SystemInfo, SleepTimeout, Input (Touch, Gyroscope), Microphone, AndroidJavaObject,
// AndroidJavaClass and AndroidJavaProxy, RuntimePlatform, DeviceOrientation, iOS.Device. Plain
// values for the device; data go to the folder named by QUIZ_DATA_PATH; calls into Android Java
// are written to the console, and no Java calls back into a proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public static class Application
    {
        /// <summary>
        /// Not part of Unity: set by Quit, read by the host.
        /// </summary>
        public static bool quitRequested;

        /// <summary>
        /// The folder named by QUIZ_DATA_PATH, else one under the user's local application data;
        /// created when missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("QUIZ_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quiz");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                    return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            quitRequested = true;
        }
    }

    /// <summary>
    /// Written to the standard error, so the standard output keeps the program's own lines.
    /// </summary>
    public static class Debug
    {
        public static bool isDebugBuild
        {
            get { return true; }
        }

        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            Log(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.json in persistentDataPath, read at each call and written at each change,
    /// so a change of QUIZ_DATA_PATH gives another set.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FILE = "PlayerPrefs.json";

        public static bool HasKey(string key)
        {
            return Read().ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return Read().TryGetValue(key, out value) && value is long ? (int)(long)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, (long)value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return Read().TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void DeleteKey(string key)
        {
            Dictionary<string, object> prefs = Read();
            prefs.Remove(key);
            Write(prefs);
        }

        private static void Set(string key, object value)
        {
            Dictionary<string, object> prefs = Read();
            prefs[key] = value;
            Write(prefs);
        }

        private static Dictionary<string, object> Read()
        {
            string path = Path.Combine(Application.persistentDataPath, FILE);
            Dictionary<string, object> prefs = File.Exists(path) ? MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object> : null;
            return prefs ?? new Dictionary<string, object>();
        }

        private static void Write(Dictionary<string, object> prefs)
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, FILE), MiniJSON.Json.Serialize(prefs));
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout = SleepTimeout.SystemSetting;

        public static float dpi
        {
            get { return 160f; }
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "PC"; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string graphicsDeviceVendor
        {
            get { return "None"; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "None"; }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }

        public static bool supportsGyroscope
        {
            get { return false; }
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    public class Gyroscope
    {
        public bool enabled;

        public Quaternion attitude
        {
            get { return Quaternion.identity; }
        }
    }

    /// <summary>
    /// No keyboard, mouse, touch or sensor here: every reading is at rest.
    /// </summary>
    public static class Input
    {
        public static bool multiTouchEnabled = true;

        private static readonly Gyroscope s_gyro = new Gyroscope();

        public static int touchCount
        {
            get { return 0; }
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static Vector3 acceleration
        {
            get { return Vector3.zero; }
        }

        public static DeviceOrientation deviceOrientation
        {
            get { return DeviceOrientation.Unknown; }
        }

        public static Gyroscope gyro
        {
            get { return s_gyro; }
        }

        public static bool GetKeyDown(string name)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }

        public static Touch GetTouch(int index)
        {
            return new Touch();
        }
    }

    /// <summary>
    /// No microphone here: no device.
    /// </summary>
    public static class Microphone
    {
        public static string[] devices
        {
            get { return new string[0]; }
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            return new AudioClip(deviceName);
        }

        public static void End(string deviceName)
        {
        }

        public static int GetPosition(string deviceName)
        {
            return 0;
        }

        public static bool IsRecording(string deviceName)
        {
            return false;
        }

        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
        {
            minFreq = 0;
            maxFreq = 0;
        }
    }

    /// <summary>
    /// Each call is written to the console as "AndroidJava class.member(args)"; a static field of
    /// type AndroidJavaObject gives an object named after it, other results are default.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        protected string m_className;

        protected AndroidJavaObject()
        {
        }

        public void Call(string methodName, params object[] args)
        {
            Write(m_className + "." + methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Write(m_className + "." + methodName, args);
        }

        public T GetStatic<T>(string fieldName)
        {
            Console.WriteLine("AndroidJava " + m_className + "." + fieldName);
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                AndroidJavaObject field = new AndroidJavaObject();
                field.m_className = m_className + "." + fieldName;
                return (T)(object)field;
            }
            return default(T);
        }

        public void Dispose()
        {
        }

        private static void Write(string member, object[] args)
        {
            Console.WriteLine("AndroidJava " + member + "(" + string.Join(", ", args) + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            m_className = className;
        }
    }

    /// <summary>
    /// A C# object standing for a Java interface, whose methods Java calls by name.
    /// </summary>
    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface)
        {
        }
    }
}

namespace UnityEngine.iOS
{
    /// <summary>
    /// No iCloud backup here: nothing to flag.
    /// </summary>
    public static class Device
    {
        public static void SetNoBackupFlag(string path)
        {
        }
    }
}
