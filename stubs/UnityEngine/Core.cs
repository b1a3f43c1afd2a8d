/*
 * Stand-in for Unity's core services: Debug (into Engine's log), Time, Input (fed by the host one
 * frame at a time), Screen, Application (a reachable phone; the data path is set by the host),
 * SystemInfo, Handheld, PlayerPrefs (kept in a file under the data path, written on every
 * change), JsonUtility (public and [SerializeField] fields), Resources (a registry the host fills),
 * RemoteSettings, the yield instructions and the Inspector attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.WriteLog(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Engine.WriteLog("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Engine.WriteLog("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Engine.LogException(exception);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Set from the length passed to Engine.Frame rather than measured as in Unity.
        /// </summary>
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
        }

        internal static void Reset()
        {
            deltaTime = 0;
            time = 0;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
    }

    public static class Input
    {
        static Touch[] frameTouches = new Touch[0];
        static KeyCode[] frameKeys = new KeyCode[0];

        public static int touchCount { get { return frameTouches.Length; } }
        public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
        /// <summary>Settable: a stand-in addition for the host.</summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return Array.IndexOf(frameKeys, key) >= 0;
        }

        internal static void SetFrame(Touch[] touches, KeyCode[] keys)
        {
            frameTouches = touches ?? new Touch[0];
            frameKeys = keys ?? new KeyCode[0];
            if (frameTouches.Length > 0)
            {
                mousePosition = frameTouches[0].position;
            }
        }
    }

    /// <summary>Screen size in pixels; settable by the host (default 1080x1920).</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataPath;

        /// <summary>
        /// These values are fixed, so the player always reports an Android phone that is not the
        /// editor. Unity reports the platform it actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isConsolePlatform { get { return false; } }
        public static string absoluteURL { get { return string.Empty; } }
        public static string identifier { get { return "com.example.cards"; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; }
        /// <summary>Settable: a stand-in addition (reachable by default).</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Settable: the host points it at its data folder.</summary>
        public static string persistentDataPath
        {
            get { return dataPath ?? Path.Combine(Path.GetTempPath(), "cards-data"); }
            set { dataPath = value; }
        }

        public static void Quit()
        {
            Engine.Quit();
        }

        internal static void Reset()
        {
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = 0;
            SystemInfo.deviceType = DeviceType.Handheld;
            Screen.width = 1080;
            Screen.height = 1920;
        }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        /// <summary>Settable: a stand-in addition (a phone by default).</summary>
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs a line, while Unity's Handheld.Vibrate makes the device vibrate.
        /// </summary>
        public static void Vibrate()
        {
            Debug.Log("Handheld: vibrate");
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonNode> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonNode> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = new Dictionary<string, JsonNode>();
                    loadedFrom = path;
                    if (File.Exists(path))
                    {
                        foreach (var pair in JsonNode.Parse(File.ReadAllText(path)).AsObject())
                        {
                            values[pair.Key] = pair.Value?.DeepClone();
                        }
                    }
                }
                return values;
            }
        }

        /// <summary>
        /// Every set rewrites the whole file at once. Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, JsonNode value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            var json = new JsonObject();
            foreach (var pair in Values)
            {
                json[pair.Key] = pair.Value?.DeepClone();
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, json.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        public static void SetInt(string key, int value) { Set(key, new JsonObject { ["int"] = value }); }
        public static void SetString(string key, string value) { Set(key, new JsonObject { ["string"] = value }); }

        static JsonNode Get(string key, string kind)
        {
            return Values.TryGetValue(key, out var node) && node is JsonObject o && o.ContainsKey(kind) ? o[kind] : null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var node = Get(key, "int");
            return node == null ? defaultValue : node.GetValue<int>();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            var node = Get(key, "string");
            return node == null ? defaultValue : node.GetValue<string>();
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        internal static void Reset()
        {
            values = null;
            loadedFrom = null;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return obj == null ? string.Empty : ToNode(obj).ToJsonString();
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            return (T)FromNode(JsonNode.Parse(json), typeof(T));
        }

        static JsonNode ToNode(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case Enum e: return JsonValue.Create(Convert.ToInt32(e));
                case int i: return JsonValue.Create(i);
                case long l: return JsonValue.Create(l);
                case Object _: return new JsonObject();
                case System.Collections.IEnumerable list:
                    var array = new JsonArray();
                    foreach (var item in list)
                    {
                        array.Add(ToNode(item));
                    }
                    return array;
            }
            var obj = new JsonObject();
            foreach (var f in Serialization.Fields(value.GetType()))
            {
                obj[f.Name] = ToNode(f.GetValue(value));
            }
            return obj;
        }

        static object FromNode(JsonNode node, Type type)
        {
            if (node == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string)) return node.GetValue<string>();
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type == typeof(float)) return node.GetValue<float>();
            if (type == typeof(double)) return node.GetValue<double>();
            if (type == typeof(int)) return node.GetValue<int>();
            if (type == typeof(long)) return node.GetValue<long>();
            if (type.IsEnum) return Enum.ToObject(type, node.GetValue<int>());
            if (type.IsArray)
            {
                var items = node.AsArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(FromNode(items[i], type.GetElementType()), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var item in node.AsArray())
                {
                    list.Add(FromNode(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            object result = Activator.CreateInstance(type, true);
            var obj = node.AsObject();
            foreach (var f in Serialization.Fields(type))
            {
                if (obj.ContainsKey(f.Name))
                {
                    f.SetValue(result, FromNode(obj[f.Name], f.FieldType));
                }
            }
            return result;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>A stand-in addition: the host registers each asset under its path.</summary>
        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return assets.TryGetValue(path, out var asset) ? asset as T : null;
        }

        internal static void Reset()
        {
            assets.Clear();
        }
    }

    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        internal static void Raise()
        {
            if (Updated == null)
            {
                return;
            }
            foreach (UpdatedEventHandler handler in Updated.GetInvocationList())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }

        internal static void Reset()
        {
            Updated = null;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped, unlike Unity's HeaderAttribute, which keeps it in its header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped, unlike Unity's TooltipAttribute, which keeps it in its tooltip
        /// field.
        /// </summary>
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute()
        {
        }

        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// min and max are dropped, unlike Unity's RangeAttribute, which keeps them in its min and
        /// max fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}
