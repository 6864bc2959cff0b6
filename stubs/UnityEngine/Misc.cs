// Part of the engine stand-in for Unity (UnityEngine): Time, Debug, Application, Screen, Input, Camera,
// assets (Sprite, Texture2D, RenderTexture, AudioClip, TextAsset, Font, ...), AudioSource, renderers,
// Animation, JsonUtility, AndroidJavaObject and the small enums.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaledTime, s_fixedTime, s_levelLoad;
        internal static float s_delta, s_unscaledDelta, s_timeScale = 1f, s_fixedDelta = 0.02f;
        internal static int s_frameCount;
        internal static bool s_inFixed;

        public static float deltaTime { get { return s_inFixed ? s_fixedDelta : s_delta; } }
        public static float time { get { return (float)(s_inFixed ? s_fixedTime : s_time); } }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = Math.Max(0, value); } }
        public static float fixedDeltaTime { get { return s_fixedDelta; } set { s_fixedDelta = Math.Max(0.0001f, value); } }
        public static int frameCount { get { return s_frameCount; } }
        internal static void ResetClock()
        {
            s_time = s_unscaledTime = s_fixedTime = s_levelLoad = 0; s_delta = s_unscaledDelta = 0;
            s_timeScale = 1; s_fixedDelta = 0.02f; s_frameCount = 0; s_inFixed = false;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    // Writes one line per message to standard output (an exception's stack trace goes to standard error).
    public static class Debug
    {
        static readonly object s_lock = new object();
        public static event Action<string, LogType> logMessageReceived;
        static void Write(string prefix, object message, LogType type)
        {
            string s = message == null ? "Null" : message.ToString();
            // Line breaks are folded into " | " so each message stays on one output line, whereas
            // Unity keeps the breaks in the logged text.
            s = s.Replace("\r", "").Replace("\n", " | ");
            lock (s_lock) Console.Out.WriteLine(prefix + s);
            logMessageReceived?.Invoke(s, type);
        }
        public static void Log(object message) { Write("", message, LogType.Log); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write("Warning: ", message, LogType.Warning); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Write("Error: ", message, LogType.Error); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e)
        {
            string where = "";
            if (e.StackTrace != null)
            {
                string first = e.StackTrace.Split('\n')[0].Trim();
                where = " (" + first + ")";
            }
            Write("Exception: ", e.GetType().Name + ": " + e.Message + where, LogType.Exception);
            lock (s_lock) Console.Error.WriteLine(e.ToString());
        }
        /// <summary>
        /// This draws nothing; in Unity it draws a line in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
        WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, Android = 11, LinuxPlayer = 13, LinuxEditor = 16,
        WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string s_dataPath;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
        public static string version { get; set; } = "1.0";
        public static string persistentDataPath
        {
            get
            {
                // This defaults to a folder under the system temp path, created on first read, in
                // place of Unity's per-application data folder. The setter exists only in this
                // stub; Unity's property is read-only.
                if (s_dataPath == null) { s_dataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data"); Directory.CreateDirectory(s_dataPath); }
                return s_dataPath;
            }
            set { s_dataPath = value; }
        }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = 30;
        /// <summary>
        /// This only logs and raises the runtime's quit flag; in Unity a built player shuts down.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); EngineRuntime.s_quit = true; }
        /// <summary>
        /// This logs the address instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void ExternalCall(string functionName, params object[] args)
        {
            Debug.Log("ExternalCall: " + functionName + "(" + string.Join(", ", args ?? new object[0]) + ")");
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    }
    // Mouse state set by the host commands (press / mouse / release).
    public static class Input
    {
        internal static Vector3 s_mouse;
        internal static bool s_held;
        internal static int s_downFrame = -1, s_upFrame = -1;
        public static Vector3 mousePosition { get { return s_mouse; } }
        /// <summary>
        /// Only button 0 is tracked here and in the two methods below, so buttons 1 and 2 always
        /// report false. Unity reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && s_held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_downFrame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_upFrame == Time.frameCount; }
        internal static void SetPointer(Vector3 p) { s_mouse = p; }
        internal static void Down() { s_held = true; s_downFrame = Time.frameCount + 1; }
        internal static void Up() { s_held = false; s_upFrame = Time.frameCount + 1; }
        internal static void Reset() { s_mouse = Vector3.zero; s_held = false; s_downFrame = s_upFrame = -1; }
    }

    // An orthographic camera: screen (0,0)-(Screen.width,Screen.height) maps to the view around its position.
    public sealed class Camera : Behaviour
    {
        internal float m_OrthographicSize = 5f;
        internal bool m_Orthographic = true;
        internal float m_Depth;
        internal Color m_BackgroundColor = Color.black;
        internal RenderTexture m_TargetTexture;
        [NonSerialized] float m_aspect = -1;

        public static Camera main
        {
            get
            {
                foreach (Object o in EngineRuntime.AllSceneObjects(typeof(Camera), false))
                {
                    Camera c = (Camera)o;
                    if (c.m_Enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }
        public int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        public int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }
        public float aspect
        {
            get { return m_aspect > 0 ? m_aspect : (float)pixelWidth / pixelHeight; }
            set { m_aspect = value; }
        }
        public void ResetAspect() { m_aspect = -1; }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The mapping is always orthographic because the orthographic flag is ignored. Unity
            // projects through the field of view for a perspective camera.
            float h = m_OrthographicSize, w = h * aspect;
            Vector3 local = new Vector3((p.x / pixelWidth * 2 - 1) * w, (p.y / pixelHeight * 2 - 1) * h, p.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float h = m_OrthographicSize, w = h * aspect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / w + 1) / 2 * pixelWidth, (local.y / h + 1) / 2 * pixelHeight, local.z);
        }
        // Draws nothing: the target texture stays blank.
        public void Render() { }
    }

    // ---------------- assets ----------------
    public class TextAsset : Object
    {
        internal byte[] m_bytes = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { m_name = name; }
    }
    public sealed class GUISkin : Object { }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    // A texture with real pixels (blank unless set) and a real PNG encoder.
    public sealed class Texture2D : Texture
    {
        internal Color[] m_pixels;
        public TextureFormat format { get; private set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = Math.Max(1, width); m_Height = Math.Max(1, height); format = textureFormat;
            m_pixels = new Color[m_Width * m_Height];
        }
        public void Apply() { }
        // Reads from the active render texture, which is always blank here.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x < m_Width && destY + y < m_Height) m_pixels[(destY + y) * m_Width + destX + x] = new Color(0, 0, 0, 1);
        }
        internal static int PngSize(byte[] d, int at) { return (d[at] << 24) | (d[at + 1] << 16) | (d[at + 2] << 8) | d[at + 3]; }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24 && format != TextureFormat.RGB565;
            int bpp = alpha ? 4 : 3;
            MemoryStream raw = new MemoryStream();
            for (int y = m_Height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < m_Width; x++)
                {
                    Color c = m_pixels[y * m_Width + x];
                    raw.WriteByte(B(c.r)); raw.WriteByte(B(c.g)); raw.WriteByte(B(c.b));
                    if (alpha) raw.WriteByte(B(c.a));
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] ihdr = new byte[13];
            Put32(ihdr, 0, m_Width); Put32(ihdr, 4, m_Height);
            ihdr[8] = 8; ihdr[9] = (byte)(alpha ? 6 : 2);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static byte B(float v) { return (byte)Math.Round(Mathf.Clamp01(v) * 255); }
        static void Put32(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4]; Put32(len, 0, data.Length); s.Write(len);
            byte[] td = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(td, 0); data.CopyTo(td, 4);
            s.Write(td);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in td)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] c = new byte[4]; Put32(c, 0, (int)~crc); s.Write(c);
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
    }

    public sealed class Sprite : Object
    {
        internal Texture2D m_texture;
        internal Rect m_rect;
        public Texture2D texture { get { return m_texture; } }
        public Rect rect { get { return m_rect; } }
        internal static Sprite Create(Texture2D texture, Rect rect)
        {
            return new Sprite { m_texture = texture, m_rect = rect, m_name = texture != null ? texture.name : "" };
        }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Every clip is one second long unless the runtime sets the length; in Unity the length
        /// comes from the audio data.
        /// </summary>
        public float length { get; internal set; } = 1f;
    }

    // Keeps clip and playing state; plays nothing. A non-looping clip counts as playing for its length.
    public sealed class AudioSource : Behaviour, ITicking
    {
        internal AudioClip m_Clip;
        internal bool m_PlayOnAwake = true;
        internal bool m_Loop;
        internal float m_Volume = 1f;
        internal float m_Pitch = 1f;
        internal bool m_Mute;
        [NonSerialized] bool m_playing;
        [NonSerialized] float m_time;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool isPlaying { get { return m_playing; } }
        public float time { get { return m_time; } set { m_time = value; } }
        public void Play() { if (m_Clip != null) { m_playing = true; m_time = 0; } }
        public void Stop() { m_playing = false; m_time = 0; }
        public void Pause() { m_playing = false; }
        public void UnPause() { if (m_Clip != null) m_playing = true; }
        internal override void EngineEnable() { EngineRuntime.s_ticking.Add(this); if (m_PlayOnAwake) Play(); }
        internal override void EngineDisable() { EngineRuntime.s_ticking.Remove(this); m_playing = false; }
        void ITicking.Tick(float dt, float udt)
        {
            if (!m_playing) return;
            // Time advances by the frame delta alone, ignoring pitch; in Unity a source's playback
            // time advances at its pitch rate.
            m_time += dt;
            if (!m_Loop && m_Clip != null && m_time >= m_Clip.length) { m_playing = false; m_time = 0; }
        }
    }
    public class Renderer : Component
    {
        internal string m_SortingLayerName = "Default";
        internal int m_SortingOrder;
        internal bool m_Enabled = true;
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        internal Sprite m_Sprite;
        internal Color m_Color = Color.white;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    // ---------------- animation ----------------
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    [Serializable]
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public int intParameter;
        public float floatParameter;
        public Object objectReferenceParameter;
        public string function { get { return functionName; } set { functionName = value; } }
    }

    // A clip is a name, a length, a wrap mode and events; it moves nothing.
    public sealed class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode = WrapMode.Default;
        public AnimationEvent[] events = new AnimationEvent[0];
        public new string name { get { return m_name; } set { m_name = value ?? ""; } }
    }

    public sealed class AnimationState
    {
        internal AnimationClip m_clip;
        internal Animation m_owner;
        public AnimationClip clip { get { return m_clip; } }
        public string name { get { return m_clip.name; } }
        public float length { get { return m_clip.length; } }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public float normalizedTime { get { return length > 0 ? time / length : 1; } set { time = value * length; } }
        public WrapMode wrapMode { get; set; }
    }

    // Plays clips by name; each frame advances the playing clip and calls the methods named by the
    // clip's events on the object's MonoBehaviours when their time is passed.
    public sealed class Animation : Behaviour, IEnumerable, ITicking
    {
        internal AnimationClip m_Clip;
        internal List<AnimationClip> m_Clips = new List<AnimationClip>();
        internal WrapMode m_WrapMode = WrapMode.Default;
        internal bool m_PlayAutomatically = true;
        [NonSerialized] AnimationState m_state;
        [NonSerialized] Dictionary<string, AnimationState> m_states;

        // Layout names: "clip" (default clip), "clips" (all clips), "wrapMode", "playAutomatically".
        public AnimationClip clip { get { return m_Clip ?? (m_Clips.Count > 0 ? m_Clips[0] : null); } set { m_Clip = value; } }
        public AnimationClip[] clips
        {
            get { return m_Clips.ToArray(); }
            set { m_Clips = new List<AnimationClip>(value ?? new AnimationClip[0]); m_states = null; }
        }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public bool isPlaying { get { return m_state != null; } }
        public bool IsPlaying(string name) { return m_state != null && m_state.name == name; }
        public int GetClipCount() { return m_Clips.Count; }
        public AnimationClip GetClip(string name) { return m_Clips.Find(c => c != null && c.name == name); }

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_states == null)
                {
                    m_states = new Dictionary<string, AnimationState>();
                    List<AnimationClip> all = new List<AnimationClip>(m_Clips);
                    if (m_Clip != null && !all.Contains(m_Clip)) all.Add(m_Clip);
                    foreach (AnimationClip c in all)
                        if (c != null) m_states[c.name] = new AnimationState { m_clip = c, m_owner = this, wrapMode = c.wrapMode };
                }
                return m_states;
            }
        }
        public AnimationState this[string name] { get { States.TryGetValue(name, out AnimationState s); return s; } }

        public bool Play() { AnimationClip c = clip; return c != null && Play(c.name); }
        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            if (!gameObject.activeInHierarchy) return false;
            s.time = 0; s.enabled = true;
            m_state = s;
            return true;
        }
        public void Stop() { m_state = null; }
        public void Stop(string name) { if (IsPlaying(name)) m_state = null; }
        public IEnumerator GetEnumerator() { return new List<AnimationState>(States.Values).GetEnumerator(); }

        internal override void EngineEnable()
        {
            EngineRuntime.s_ticking.Add(this);
            if (m_PlayAutomatically && m_state == null && clip != null) Play();
        }
        internal override void EngineDisable() { EngineRuntime.s_ticking.Remove(this); m_state = null; }

        void ITicking.Tick(float dt, float udt)
        {
            AnimationState s = m_state;
            if (s == null || !isActiveAndEnabled) return;
            float from = s.time, to = s.time + dt * s.speed, len = s.length;
            WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : m_WrapMode;
            // PingPong is handled like Loop: time wraps back to the start, while Unity plays the
            // clip backwards on every other pass.
            bool loops = mode == WrapMode.Loop || mode == WrapMode.PingPong;
            s.time = to;
            FireEvents(s.clip, from, Math.Min(to, len), from == 0);
            if (to >= len)
            {
                if (loops && len > 0)
                {
                    while (s.time >= len && ReferenceEquals(m_state, s))
                    {
                        s.time -= len;
                        FireEvents(s.clip, 0, Math.Min(s.time, len), true);
                    }
                }
                else if (mode != WrapMode.ClampForever && ReferenceEquals(m_state, s)) { s.time = len; m_state = null; }
            }
        }

        void FireEvents(AnimationClip clip, float from, float to, bool includeFrom)
        {
            if (clip.events == null) return;
            foreach (AnimationEvent e in clip.events)
            {
                if (e == null || string.IsNullOrEmpty(e.functionName)) continue;
                if ((e.time > from || (includeFrom && e.time == from)) && e.time <= to) SendEvent(e);
            }
        }

        void SendEvent(AnimationEvent e)
        {
            bool found = false;
            foreach (Component c in gameObject.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_destroyed) continue;
                MethodInfo m = EngineRuntime.FindMethod(mb.GetType(), e.functionName);
                if (m == null) continue;
                found = true;
                object arg = null;
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1)
                {
                    Type t = ps[0].ParameterType;
                    if (t == typeof(string)) arg = e.stringParameter;
                    else if (t == typeof(int)) arg = e.intParameter;
                    else if (t == typeof(float)) arg = e.floatParameter;
                    else if (t == typeof(AnimationEvent)) arg = e;
                    else if (t.IsEnum) arg = Enum.ToObject(t, e.intParameter);
                    else arg = e.objectReferenceParameter;
                }
                EngineRuntime.CallMessage(mb, e.functionName, arg, true);
            }
            if (!found) Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver on " + name);
        }
    }

    // ---------------- JSON ----------------
    // Maps public fields (and [SerializeField] ones) of plain classes; hands the parsing on to LitJson.
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            LitJson.JsonData d = LitJson.JsonMapper.ToObject(json);
            object o = Activator.CreateInstance(type, true);
            Fill(o, d);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            Fill(objectToOverwrite, LitJson.JsonMapper.ToObject(json));
        }
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            LitJson.JsonWriter w = new LitJson.JsonWriter { PrettyPrint = prettyPrint };
            Write(w, obj, 0);
            return w.ToString();
        }

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            List<FieldInfo> l = new List<FieldInfo>();
            for (; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly) l.Add(f);
            return l;
        }

        static void Fill(object o, LitJson.JsonData d)
        {
            if (d == null || !d.IsObject) return;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                if (!d.ContainsKey(f.Name)) continue;
                try { f.SetValue(o, Convert(d[f.Name], f.FieldType)); }
                catch (Exception e) { Debug.LogWarning("JsonUtility: field " + f.Name + ": " + e.Message); }
            }
        }

        static object Convert(LitJson.JsonData d, Type t)
        {
            if (d == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return d.IsString ? (string)d : d.ToJson();
            if (t == typeof(bool)) return d.IsBoolean ? (bool)d : d.IsString ? bool.Parse((string)d) : System.Convert.ToDouble(Scalar(d)) != 0;
            if (t.IsEnum) return d.IsString ? Enum.Parse(t, (string)d) : Enum.ToObject(t, System.Convert.ToInt64(Scalar(d)));
            if (t.IsPrimitive || t == typeof(decimal))
            {
                object v = Scalar(d);
                if (v is string s) v = double.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
                return System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                Array a = Array.CreateInstance(et, d.IsArray ? d.Count : 0);
                for (int i = 0; i < a.Length; i++) a.SetValue(Convert(d[i], et), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(t);
                if (d.IsArray) for (int i = 0; i < d.Count; i++) l.Add(Convert(d[i], t.GetGenericArguments()[0]));
                return l;
            }
            if (typeof(Object).IsAssignableFrom(t)) return null;
            object o = Activator.CreateInstance(t, true);
            Fill(o, d);
            return o;
        }

        static object Scalar(LitJson.JsonData d)
        {
            if (d.IsInt) return (int)d;
            if (d.IsLong) return (long)d;
            if (d.IsDouble) return (double)d;
            if (d.IsBoolean) return (bool)d ? 1 : 0;
            if (d.IsString) return (string)d;
            return 0;
        }

        static void Write(LitJson.JsonWriter w, object v, int depth)
        {
            if (v == null || depth > 10) { w.Write(null); return; }
            Type t = v.GetType();
            switch (v)
            {
                case string s: w.Write(s); return;
                case bool b: w.Write(b); return;
                case int i: w.Write(i); return;
                case long l: w.Write(l); return;
                case float f: w.Write((double)f); return;
                case double dd: w.Write(dd); return;
                case Enum e: w.Write(System.Convert.ToInt32(e)); return;
                case Object uo: w.WriteObjectStart(); w.WritePropertyName("instanceID"); w.Write(uo.GetInstanceID()); w.WriteObjectEnd(); return;
            }
            if (t.IsPrimitive) { w.Write(System.Convert.ToDouble(v)); return; }
            if (v is IList list)
            {
                w.WriteArrayStart();
                foreach (object x in list) Write(w, x, depth + 1);
                w.WriteArrayEnd();
                return;
            }
            w.WriteObjectStart();
            foreach (FieldInfo f in Fields(t)) { w.WritePropertyName(f.Name); Write(w, f.GetValue(v), depth + 1); }
            w.WriteObjectEnd();
        }
    }

    // ---------------- Android bridge (logs each call; runs the Java methods a stand-in added) ----------------
    public class AndroidJavaObject : IDisposable
    {
        protected string m_class;
        public AndroidJavaObject(string className, params object[] args)
        {
            m_class = className;
            Debug.Log("AndroidJavaObject: new " + className + "(" + Args(args) + ")");
        }
        internal AndroidJavaObject(string className, bool quiet) { m_class = className; }
        internal static string Args(object[] args) { return args == null ? "" : string.Join(", ", args); }
        /// <summary>The player's Java side: "class.method" to what it does (the channel SDK's stand-in adds
        /// the activity's methods, e.g. "com.unity3d.player.UnityPlayer.currentActivity.startLogout").</summary>
        public static readonly Dictionary<string, Action<object[]>> java = new Dictionary<string, Action<object[]>>();
        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject: " + m_class + "." + methodName + "(" + Args(args) + ")");
            Action<object[]> method;
            // A delegate registered in java under class.method runs with the call's arguments; any
            // other call only logs, whereas Unity invokes the Java method.
            if (java.TryGetValue(m_class + "." + methodName, out method)) method(args);
        }
        public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return Make<T>(methodName); }
        /// <summary>
        /// This only logs and never consults java, unlike Unity, which runs the static Java method.
        /// </summary>
        public void CallStatic(string methodName, params object[] args) { Debug.Log("AndroidJavaClass: " + m_class + "." + methodName + "(" + Args(args) + ")"); }
        public T CallStatic<T>(string methodName, params object[] args) { CallStatic(methodName, args); return Make<T>(methodName); }
        public T Get<T>(string fieldName) { Debug.Log("AndroidJavaObject: get " + m_class + "." + fieldName); return Make<T>(fieldName); }
        public T GetStatic<T>(string fieldName) { Debug.Log("AndroidJavaClass: get " + m_class + "." + fieldName); return Make<T>(fieldName); }
        public void Set<T>(string fieldName, T val) { Debug.Log("AndroidJavaObject: set " + m_class + "." + fieldName + " = " + val); }
        public void SetStatic<T>(string fieldName, T val) { Debug.Log("AndroidJavaClass: set " + m_class + "." + fieldName + " = " + val); }
        T Make<T>(string member)
        {
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(m_class + "." + member, true);
            return default(T);
        }
        /// <summary>
        /// This does nothing; Unity's Dispose releases the Java-side reference.
        /// </summary>
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { Debug.Log("AndroidJavaClass: " + className); }
    }

    // No bundles here: loading one logs the call and gives null.
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) { Debug.Log("AssetBundle.LoadFromFile: " + path); return null; }
    }
}
