// Stand-in for the Unity engine's platform side (Screen, Camera, Application, PlayerPrefs, Debug, SystemInfo,
// the Android Java bridge and WWW): a plain stand-in; the device is replaced by state the host can set and read.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        // The screen size in pixels, landscape.
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
        public static int sleepTimeout = SleepTimeout.SystemSetting;

        internal static void Reset() { sleepTimeout = SleepTimeout.SystemSetting; }
    }

    // An orthographic camera looking down +z; screen pixels (0,0) bottom-left to (Screen.width, Screen.height).
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                    foreach (Camera c in go.GetComponents<Camera>())
                        if (c.enabled) return c;
                return null;
            }
        }

        /// <summary>
        /// Only the camera's position is used, not its rotation, so a rotated camera maps points as
        /// an unrotated one would, whereas Unity maps through the camera's full transform.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float halfHeight = orthographicSize, halfWidth = orthographicSize * aspect;
            return new Vector3(
                cam.x + (position.x / Screen.width * 2f - 1f) * halfWidth,
                cam.y + (position.y / Screen.height * 2f - 1f) * halfHeight,
                cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float halfHeight = orthographicSize, halfWidth = orthographicSize * aspect;
            return new Vector3(
                ((position.x - cam.x) / halfWidth + 1f) * 0.5f * Screen.width,
                ((position.y - cam.y) / halfHeight + 1f) * 0.5f * Screen.height,
                position.z - cam.z);
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        // Host: every URL the game asked the device to open, in order.
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void OpenURL(string url) { OpenedURLs.Add(url); }

        internal static void Reset()
        {
            targetFrameRate = -1;
            OpenedURLs.Clear();
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// These are fixed strings rather than the device's model and system, which Unity reads
        /// from the hardware.
        /// </summary>
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return "Android OS (stand-in)"; } }
    }

    // Kept in memory only; Reset empties it.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void SetInt(string key, int value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }
        public static void SetString(string key, string value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        internal static void Reset() { values.Clear(); }
    }

    // Silent unless the environment variable UNITY_STUB_LOG is set.
    public static class Debug
    {
        static bool On { get { return !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_STUB_LOG")); } }

        public static void Log(object message) { if (On) Console.WriteLine(message); }
        public static void LogError(object message) { if (On) Console.Error.WriteLine("Error: " + message); }
    }

    // The Android device behind the Java bridge: calls return defaults, except objects asked for (activity,
    // package manager) and the launch intent of a package the host put in InstalledPackages.
    public class AndroidJavaObject
    {
        // Host: packages "installed" on the device.
        public static readonly HashSet<string> InstalledPackages = new HashSet<string>();

        public T Call<T>(string methodName, params object[] args)
        {
            if (typeof(T) != typeof(AndroidJavaObject)) return default(T);
            if (methodName == "getLaunchIntentForPackage" && !(args.Length > 0 && InstalledPackages.Contains(args[0] as string)))
                return default(T);
            return (T)(object)new AndroidJavaObject();
        }

        /// <summary>
        /// The field name is ignored: any field asked for as an AndroidJavaObject gives a new empty
        /// object, and any other type gives its default, unlike Unity, which reads the Java field.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) != typeof(AndroidJavaObject)) return default(T);
            return (T)(object)new AndroidJavaObject();
        }

        internal static void Reset() { InstalledPackages.Clear(); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The class name is ignored, so any name gives an object, whereas Unity looks the class up
        /// through JNI and throws when it is not found.
        /// </summary>
        public AndroidJavaClass(string className) { }
    }

    // A real HTTP GET, waited for as a coroutine yield.
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();

        readonly Task<(byte[] data, string error)> request;

        public WWW(string url) { request = Fetch(url); }

        static async Task<(byte[], string)> Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
                {
                    byte[] data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        return (data, (int)response.StatusCode + " " + response.ReasonPhrase);
                    return (data, null);
                }
            }
            catch (Exception e)
            {
                return (new byte[0], e.InnerException?.Message ?? e.Message);
            }
        }

        public bool isDone { get { return request.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error { get { return isDone ? request.Result.error : null; } }
        public byte[] bytes { get { return isDone ? request.Result.data : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }
    }
}
