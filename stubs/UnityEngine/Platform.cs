// Stands in for Unity's platform classes (application, device, settings, prefs, resources, web), audio and rendering classes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown }

    // Application: player settings set by the host; the language comes from the machine's UI culture.
    public static class Application
    {
        public static string version { get; set; } = "";
        public static string identifier { get; set; } = "";
        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo c = CultureInfo.CurrentUICulture;
                string n = c.Name;
                if (n.StartsWith("zh"))
                {
                    bool hant = n.Contains("Hant") || n.EndsWith("TW") || n.EndsWith("HK") || n.EndsWith("MO");
                    return hant ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
                string lang = (c.IsNeutralCulture ? c : c.Parent).EnglishName.Split(' ')[0];
                return Enum.TryParse(lang, out SystemLanguage l) && Enum.IsDefined(l) ? l : SystemLanguage.Unknown;
            }
        }

        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    // SystemInfo: the machine this runs on.
    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }

    // QualitySettings: only the chosen level is kept (levels 0..5).
    public static class QualitySettings
    {
        static int level = 5;
        public static void SetQualityLevel(int index) => level = Math.Clamp(index, 0, 5);
        public static int GetQualityLevel() => level;
    }

    // PlayerPrefs: typed values in a key=value file beside the program, written through on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string FilePath => Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0) prefs[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
                    }
                return prefs;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n");
        static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
                sb.Append(s[i] == '\\' && i + 1 < s.Length ? (s[++i] == 'n' ? '\n' : s[i]) : s[i]);
            return sb.ToString();
        }

        // Each value is stored with a type mark (i:, s:); a Get of another type gives the default, as in Unity.
        static string Get(string key, char type) => Prefs.TryGetValue(key, out string v) && v[0] == type ? v.Substring(2) : null;
        static void Set(string key, char type, string value) { Prefs[key] = type + ":" + value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
        public static void SetString(string key, string value) => Set(key, 's', value);
        public static void DeleteAll() { Prefs.Clear(); Save(); }
        static void Save() => File.WriteAllLines(FilePath, Prefs.Select(p => Escape(p.Key) + "=" + Escape(p.Value)));
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    // Resources: text assets read from the Resources folder beside the program.
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance != typeof(TextAsset)) return null;
            if (cache.TryGetValue(path, out Object o)) return o;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
            if (file == null) return null;
            return cache[path] = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    // WWW: a real HTTP GET on a background task; text stays empty when the request fails.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        string body = "";

        readonly Task request;

        public WWW(string url) { request = Task.Run(() => Get(url)); }

        async Task Get(string url)
        {
            try
            {
                using HttpResponseMessage r = await client.GetAsync(url);
                if (r.IsSuccessStatusCode) body = await r.Content.ReadAsStringAsync();
            }
            catch { }
        }

        public string text => request.IsCompleted ? body : "";
        // The response is released as soon as it is read; nothing else is held.
        public void Dispose() { }
        // While a request is pending, a frame lasts its real length.
        public override bool keepWaiting => !request.Wait(TimeSpan.FromSeconds(PlayerLoop.frameLength));
    }

    // Audio: no sound device; a source plays a clip for the clip's length in scaled game time.
    public class AudioClip : Object
    {
        internal float length;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool mute;
        public AudioClip clip;
        AudioClip playedClip;
        float startTime;

        public void Play()
        {
            if (clip == null || !isActiveAndEnabled) return;
            playedClip = clip;
            startTime = Time.time;
        }

        public bool isPlaying => playedClip != null && Time.time < startTime + playedClip.length;
    }

    // Rendering: not rebuilt; these only hold values.
    public class Shader : Object { public static Shader Find(string name) => new Shader { name = name }; }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public int renderQueue = -1;
        public Material(Shader shader) { }
    }

    public class Mesh : Object { }

    public class MeshFilter : Component { public Mesh mesh; }

    public class Renderer : Component
    {
        public Material material;
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer { public Color color = Color.white; }

    public class TextMesh : Component { public string text; }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
    }

    // GUI: no immediate-mode renderer; labels of the current OnGUI pass are recorded for the host.
    public enum TextAnchor { UpperLeft }

    public class GUIStyleState { public Color textColor; }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public static List<string> labels = new List<string>();
        internal static void BeginFrame() => labels.Clear();
        public static void Label(Rect position, string text, GUIStyle style) => labels.Add(text);
    }
}

namespace UnityEngine.Networking
{
    // UnityWebRequest: only the URL escaping (form-url-encoding of UTF-8).
    public class UnityWebRequest { public static string EscapeURL(string s) => System.Web.HttpUtility.UrlEncode(s); }
}
