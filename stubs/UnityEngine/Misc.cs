// Stand-in for the rest of UnityEngine used by the game (Unity engine): attributes, Debug, Screen, Camera, Application,
// PlayerPrefs, Resources, Animator, audio, Renderer, Material, QualitySettings, TrailRenderer, CanvasGroup, RectOffset, Sprite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    #region attributes

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public abstract class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    #endregion

    /// <summary>Log goes to the console: messages to stdout, warnings and errors to stderr.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    /// <summary>No rendering; WorldToScreenPoint is a perspective projection from the camera's pose and Unity's default 60° vertical field of view onto Screen.</summary>
    public class Camera : Behaviour
    {
        const float fieldOfView = 60f;

        /// <summary>Pixels from the bottom left; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float w = Screen.width, h = Screen.height;
            var half = p.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(w / 2 + p.x / (half * w / h) * w / 2, h / 2 + p.y / half * h / 2, p.z);
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        /// <summary>Settable for tests; the desktop player by default.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string identifier => "com.DefaultCompany.Game";
        public static string productName => "Game";
        public static string version => "1.0";

        /// <summary>UNITY_PERSISTENT_DATA_PATH when set, else PersistentData under the program's folder (created).</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The URL the last OpenURL was given (nothing is opened).</summary>
        public static string lastOpenedURL;
        public static void OpenURL(string url) => lastOpenedURL = url;
    }

    /// <summary>Kept in PlayerPrefs.json under persistentDataPath: read on first use (again when the path changes), written by Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string loadedFrom;

        static Dictionary<string, object> Data
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (data is not null && loadedFrom == file) return data;
                loadedFrom = file;
                var kept = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
                // Each value is kept as its type letter and text: i3, sText.
                data = kept.ToDictionary(kv => kv.Key, kv => kv.Value[0] == 'i' ? int.Parse(kv.Value.Substring(1), CultureInfo.InvariantCulture) : (object)kv.Value.Substring(1));
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);

        public static void Save()
        {
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(Data.ToDictionary(kv => kv.Key,
                kv => kv.Value is int i ? "i" + i.ToString(CultureInfo.InvariantCulture) : "s" + kv.Value)));
        }
    }

    /// <summary>Assets are JSON files under the program's Resources folder: &lt;path&gt;.json read into a new ScriptableObject (loaded once until Reset).</summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/');
            if (!loaded.TryGetValue(path, out var asset))
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (!File.Exists(file) || !typeof(ScriptableObject).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAbstract) return null;
                var so = (ScriptableObject)Object.Create(systemTypeInstance);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.name = Path.GetFileName(path);
                ScriptableObject.Wake(so);
                loaded[path] = asset = so;
            }
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
    }

    /// <summary>No state machine: triggers change nothing.</summary>
    public class Animator : Behaviour
    {
        public void SetTrigger(string name) { }
        public void ResetTrigger(string name) { }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    /// <summary>No sound: Play does nothing.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public void Play() { }
    }

    public static class AudioListener { public static bool pause { get; set; } }

    public class Renderer : Component
    {
        Material m_Material;

        /// <summary>The renderer's own material: on first use, a copy of the one it was given (or a new one).</summary>
        public Material material
        {
            get
            {
                if (m_Material is null || m_Material.owner != this) m_Material = new Material { color = m_Material?.color ?? Color.white, owner = this };
                return m_Material;
            }
            set { m_Material = value; }
        }
    }

    public class Material : Object
    {
        internal Renderer owner;
        internal Material() { }
        public Color color { get; set; } = Color.white;
    }

    public static class QualitySettings
    {
        static int level;
        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth { get; set; } = 1f;
        public float time { get; set; } = 5f;

        /// <summary>Removes the trail's points (none are kept here: nothing is drawn).</summary>
        public void Clear() { }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }
}
