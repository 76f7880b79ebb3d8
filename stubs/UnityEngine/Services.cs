// Stand-in for Unity's engine services: Debug (to stderr; a development build when DEVELOPMENT_BUILD
// is 1), Application, Screen, PlayerPrefs (a file under SAVE_DIR), Resources (the copied
// src/Resources folder), JsonUtility, RemoteSettings (Unity's remote config server, which holds no
// values here), GUIUtility's clipboard, SystemInfo, the scripting attributes, and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            // Unity settles this when the player is built; here the environment variable is read
            // again on every call.
            get { return Environment.GetEnvironmentVariable("DEVELOPMENT_BUILD") == "1"; }
        }

        public static void Log(object message)
        {
            write(LogType.Log, message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            write(LogType.Warning, message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            write(LogType.Warning, string.Format(format, args));
        }

        public static void LogError(object message)
        {
            write(LogType.Error, message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            write(LogType.Exception, exception);
        }

        static void write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.Report(text, type);
        }
    }

    public enum SystemLanguage
    {
        Chinese,
        ChineseSimplified,
        ChineseTraditional,
        English,
        French,
        German,
        Italian,
        Japanese,
        Korean,
        Portuguese,
        Russian,
        Spanish,
        Unknown
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        public static string identifier
        {
            // A fixed value, whereas Unity returns the bundle identifier set for the build.
            get { return "com.example.game"; }
        }

        /// <summary>
        /// The SAVE_DIR folder, ./save by default.
        /// </summary>
        public static string persistentDataPath
        {
            get { return Path.GetFullPath(Environment.GetEnvironmentVariable("SAVE_DIR") ?? "save"); }
        }

        /// <summary>
        /// The language of the LANG variable, as "ja_JP.UTF-8" gives Japanese.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = (Environment.GetEnvironmentVariable("LANG") ?? string.Empty).ToLowerInvariant();
                if (lang == string.Empty || lang == "c" || lang == "posix" || lang.StartsWith("en"))
                {
                    return SystemLanguage.English;
                }
                if (lang.StartsWith("zh_tw") || lang.StartsWith("zh_hk"))
                {
                    return SystemLanguage.ChineseTraditional;
                }
                string[][] codes =
                {
                    new[] { "ja", "Japanese" }, new[] { "zh", "ChineseSimplified" }, new[] { "fr", "French" },
                    new[] { "de", "German" }, new[] { "it", "Italian" }, new[] { "ko", "Korean" },
                    new[] { "pt", "Portuguese" }, new[] { "ru", "Russian" }, new[] { "es", "Spanish" },
                };
                foreach (string[] code in codes)
                {
                    if (lang.StartsWith(code[0]))
                    {
                        return (SystemLanguage)Enum.Parse(typeof(SystemLanguage), code[1]);
                    }
                }
                return SystemLanguage.Unknown;
            }
        }

        internal static void Report(string text, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                // Listeners get an empty stack trace for every log type, exceptions included,
                // whereas Unity passes the captured stack trace.
                handler(text, string.Empty, type);
            }
        }
    }

    public static class Screen
    {
        public static int width
        {
            // A fixed portrait size, whereas Unity reports the current screen or window size in
            // pixels.
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects
        {
            get { return false; }
        }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// Only a string held in memory, whereas Unity reads and writes the operating system
        /// clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = string.Empty;
    }

    /// <summary>
    /// Kept in PlayerPrefs.json under SAVE_DIR, written at once.
    /// </summary>
    public static class PlayerPrefs
    {
        static string path
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, int> read()
        {
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(path)) : new Dictionary<string, int>();
        }

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return read().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = read();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(path, JsonSerializer.Serialize(prefs));
        }
    }

    /// <summary>
    /// Unity's remote settings: nothing is configured remotely, so every value is its default,
    /// and Updated fires once when the start-up fetch ends.
    /// </summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        public static int GetInt(string key, int defaultValue)
        {
            return defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return defaultValue;
        }

        internal static void FetchCompleted()
        {
            UpdatedEventHandler handler = Updated;
            if (handler != null)
            {
                handler();
            }
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    /// <summary>
    /// Assets come from the Resources folder beside the program: a .txt file is a TextAsset named
    /// after the file, and a .json file fills the fields of a ScriptableObject.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            // Without a type, only a TextAsset can be found here, whereas Unity's untyped Load
            // returns an asset of any type at that path.
            return Load(path, typeof(TextAsset));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            Object asset;
            if (loaded.TryGetValue(key, out asset))
            {
                return asset;
            }
            string file = Path.Combine(root, path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(file + ".json"))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = Path.GetFileName(path);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file + ".json"), so);
                asset = so;
            }
            else if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ".txt"))
            {
                asset = textAsset(file + ".txt");
            }
            if (asset != null)
            {
                loaded[key] = asset;
            }
            return asset;
        }

        public static Object[] LoadAll(string path, Type type)
        {
            string folder = Path.Combine(root, path);
            if (!Directory.Exists(folder) || !type.IsAssignableFrom(typeof(TextAsset)))
            {
                return new Object[0];
            }
            // Only .txt files directly in the folder come back, sorted by ordinal file name, and
            // any type that TextAsset cannot be assigned to gives an empty array. Unity's LoadAll
            // returns assets of every kind in the folder that match the type.
            return Directory.GetFiles(folder, "*.txt").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)), typeof(TextAsset))).ToArray();
        }

        static TextAsset textAsset(string file)
        {
            return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    /// <summary>
    /// JSON of the fields Unity serializes. A string where a Sprite, AudioClip or other asset is
    /// expected gives a blank asset of that name.
    /// </summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                {
                    writeObject(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            object target = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, target);
            return (T)target;
        }

        /// <summary>
        /// Invalid JSON throws an ArgumentException, as in Unity.
        /// </summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonDocument document;
            try
            {
                document = JsonDocument.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            using (document)
            {
                fill(document.RootElement, objectToOverwrite);
            }
        }

        static IEnumerable<FieldInfo> serializedFields(Type type)
        {
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(Cloner.IsSerialized));
            }
            return fields;
        }

        static void fill(JsonElement element, object target)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                throw new ArgumentException("JSON parse error: an object was expected for " + target.GetType().Name);
            }
            foreach (FieldInfo field in serializedFields(target.GetType()))
            {
                JsonElement value;
                if (element.TryGetProperty(field.Name, out value))
                {
                    field.SetValue(target, read(value, field.FieldType));
                }
            }
        }

        static object read(JsonElement value, Type type)
        {
            if (value.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (type == typeof(string))
            {
                return value.GetString();
            }
            if (type == typeof(bool))
            {
                return value.GetBoolean();
            }
            if (type.IsEnum)
            {
                return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt64());
            }
            if (type == typeof(long))
            {
                return value.GetInt64();
            }
            if (type == typeof(int))
            {
                return value.GetInt32();
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(value.GetDouble(), type);
            }
            if (type.IsArray)
            {
                List<object> items = value.EnumerateArray().Select(v => read(v, type.GetElementType())).ToList();
                Array array = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JsonElement item in value.EnumerateArray())
                {
                    list.Add(read(item, type.GetGenericArguments()[0]));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type) && value.ValueKind == JsonValueKind.String)
            {
                Object blank = (Object)Activator.CreateInstance(type, true);
                blank.name = value.GetString();
                return blank;
            }
            object instance = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : Activator.CreateInstance(type, true);
            fill(value, instance);
            return instance;
        }

        static void writeObject(Utf8JsonWriter writer, object obj)
        {
            writer.WriteStartObject();
            foreach (FieldInfo field in serializedFields(obj.GetType()))
            {
                writer.WritePropertyName(field.Name);
                writeValue(writer, field.GetValue(obj));
            }
            writer.WriteEndObject();
        }

        static void writeValue(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    break;
                case string s:
                    writer.WriteStringValue(s);
                    break;
                case bool b:
                    writer.WriteBooleanValue(b);
                    break;
                case Enum e:
                    writer.WriteNumberValue(Convert.ToInt64(e));
                    break;
                case float f:
                    writer.WriteNumberValue(f);
                    break;
                case double d:
                    writer.WriteNumberValue(d);
                    break;
                case Object asset:
                    // A referenced asset is written as its name string, whereas Unity's
                    // JsonUtility writes a UnityEngine.Object reference as an object holding its
                    // instance ID.
                    writer.WriteStringValue(asset.name);
                    break;
                case System.Collections.IEnumerable items:
                    writer.WriteStartArray();
                    foreach (object item in items)
                    {
                        writeValue(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                default:
                    if (value.GetType().IsPrimitive)
                    {
                        writer.WriteNumberValue(Convert.ToInt64(value));
                    }
                    else
                    {
                        writeObject(writer, value);
                    }
                    break;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;

        public SpaceAttribute(float height)
        {
            this.height = height;
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public enum RuntimeInitializeLoadType
    {
        AfterSceneLoad = 0,
        BeforeSceneLoad = 1
    }

    /// <summary>
    /// Marks a static method that the host runs at start-up, BeforeSceneLoad ones before the first
    /// scene and the others after it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeOnLoadMethodAttribute()
        {
            loadType = RuntimeInitializeLoadType.AfterSceneLoad;
        }

        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType)
        {
            this.loadType = loadType;
        }

        public RuntimeInitializeLoadType loadType { get; private set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene is swapped at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            EngineLoop.RequestScene(sceneName);
        }
    }
}
