// Part of the engine stand-in for Unity (UnityEngine): the host's commands, in place of touch and screen.
// EngineRuntime (see EngineRuntime.cs for the loop) gives the host program and the tests:
//   FindPath(path)       object at "root/child/child" (active objects first, then inactive ones; a path that
//                        does not start at a root is matched like GameObject.Find; "row[1]" is the second
//                        of the siblings named row)
//   Click(path)          pointer enter/down/up/click/exit on it (Button.onClick, Toggle flip, pointer
//                        handlers up the hierarchy as Unity's event system does; OnMouseDown/Up on a collider)
//   Type(path, text)     InputField.text = text (onValueChanged, then onEndEdit)
//   Press(path) / Mouse(x, y) / Release()   long press and drag: pointer down (+ OnMouseDown on a collider),
//                        pointer moves (begin-drag, drag), pointer up (end-drag, click if not dragged, OnMouseUp)
//   Show()               the active objects as an indented tree with the texts they display
//   Execute(line)        one command line: click/type/press/mouse/release/show (the output, or null)
//   RunHost(reader)      the paced loop reading commands from reader between frames (one command a frame;
//                        "wait S" runs S seconds of frames first; "quit", end of input or Application.Quit ends)
// Every method returns null when all is well, otherwise an "error: ..." line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineRuntime
    {
        // Folder holding Resources/ and Scenes/ (default: beside the binaries).
        public static string DataRoot = AppContext.BaseDirectory;
        internal static GameObject s_pressed, s_mouseTarget, s_dragTarget;
        internal static bool s_dragging;
        static PointerEventData s_ped;

        public static GameObject FindPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Trim('/').Split('/');
            for (int pass = 0; pass < 2; pass++)
                foreach (GameObject r in s_roots.ToArray())
                {
                    GameObject g = Walk(r.m_transform, parts, 0, pass == 0);
                    if (!(g is null)) return g;
                }
            return FindObject(path, true) ?? FindObject(path, false);
        }
        static GameObject Walk(Transform t, string[] parts, int i, bool activeOnly)
        {
            if (!Named(t, parts[i]) || (activeOnly && !t.m_go.m_active)) return null;
            if (i == parts.Length - 1) return t.m_go;
            foreach (Transform c in t.m_children)
            {
                GameObject g = Walk(c, parts, i + 1, activeOnly);
                if (!(g is null)) return g;
            }
            return null;
        }

        // "name[k]" in a path: the k-th (from 0) of the siblings called name (rows copied from one prefab).
        static bool Named(Transform t, string part)
        {
            if (t.m_go.m_name == part) return true;
            int b = part.LastIndexOf('[');
            if (b <= 0 || !part.EndsWith("]") || !int.TryParse(part.Substring(b + 1, part.Length - b - 2), out int k) || t.m_go.m_name != part.Substring(0, b)) return false;
            List<Transform> sib = t.m_parent is null ? s_roots.ConvertAll(r => r.m_transform) : t.m_parent.m_children;
            return sib.FindAll(x => x.m_go.m_name == t.m_go.m_name).IndexOf(t) == k;
        }

        static string Target(string path, out GameObject go)
        {
            go = FindPath(path);
            if (go is null) return "error: no object at " + path;
            if (!go.activeInHierarchy) { string p = path; go = null; return "error: " + p + " is inactive"; }
            return null;
        }

        static Vector2 ScreenPos(GameObject go)
        {
            Transform t = go.m_transform;
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (t is RectTransform && canvas != null)
            {
                Canvas root = canvas.rootCanvas;
                if (root.renderMode == RenderMode.ScreenSpaceOverlay || root.worldCamera == null) return t.position;
                return root.worldCamera.WorldToScreenPoint(t.position);
            }
            Camera cam = Camera.main;
            return cam != null ? (Vector2)cam.WorldToScreenPoint(t.position) : (Vector2)t.position;
        }
        static Camera EventCamera(GameObject go)
        {
            Canvas c = go.GetComponentInParent<Canvas>();
            if (c != null) { Canvas r = c.rootCanvas; return r.renderMode == RenderMode.ScreenSpaceOverlay ? null : r.worldCamera; }
            return Camera.main;
        }

        // The first object from go upwards with an active handler of type T (null if none).
        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go?.m_transform; !(t is null); t = t.m_parent)
                foreach (Component c in t.m_go.m_components)
                    if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.m_go;
            return null;
        }
        static GameObject Send<T>(GameObject go, Action<T> f)
        {
            GameObject h = Handler<T>(go);
            if (h is null) return null;
            // As Unity's ExecuteEvents: the handlers active when the event starts all get it, even if one deactivates the object.
            foreach (Component c in h.m_components.FindAll(c => c is T && !c.m_destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)))
            {
                try { f((T)(object)c); } catch (Exception e) { Debug.LogException(e); }
            }
            return h;
        }
        static void MouseMessage(GameObject go, string message)
        {
            if (go is null || go.m_destroyed) return;
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled) CallMessage(mb, message, null, true);
        }

        static PointerEventData NewPointer(GameObject go, Vector2 pos)
        {
            return new PointerEventData(EventSystem.current)
            {
                position = pos, pressPosition = pos, pressEventCamera = EventCamera(go), enterEventCamera = EventCamera(go),
                button = PointerEventData.InputButton.Left, pointerEnter = go
            };
        }

        public static string Click(string path)
        {
            string err = Target(path, out GameObject go);
            if (err != null) return err;
            // Click runs enter, down, up, click and exit within this one call on the named object,
            // unlike Unity's input module, which raycasts at the pointer to pick the target and
            // spreads a press and release over separate frames.
            Vector2 pos = ScreenPos(go);
            Input.SetPointer(pos);
            PointerEventData ped = NewPointer(go, pos);
            Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(ped));
            GameObject press = Send<IPointerDownHandler>(go, h => h.OnPointerDown(ped));
            GameObject click = Handler<IPointerClickHandler>(go);
            ped.pointerPress = press ?? click;
            bool collider = go.GetComponent<Collider2D>() != null;
            // OnMouseDown and OnMouseUp go only to an object that itself carries a Collider2D,
            // whereas Unity picks the receiver by a physics raycast at the pointer, which also
            // reaches 3D colliders.
            if (collider) MouseMessage(go, "OnMouseDown");
            if (!(ped.pointerPress is null)) Send<IPointerUpHandler>(ped.pointerPress, h => h.OnPointerUp(ped));
            if (!(click is null) && ReferenceEquals(click, ped.pointerPress)) Send<IPointerClickHandler>(click, h => h.OnPointerClick(ped));
            if (collider) { MouseMessage(go, "OnMouseUp"); MouseMessage(go, "OnMouseUpAsButton"); }
            Send<IPointerExitHandler>(go, h => h.OnPointerExit(ped));
            return null;
        }

        public static string Type(string path, string text)
        {
            string err = Target(path, out GameObject go);
            if (err != null) return err;
            InputField f = go.GetComponent<InputField>() ?? go.GetComponentInChildren<InputField>();
            if (f == null) return "error: " + path + " has no InputField";
            f.TypeText(text ?? "");
            return null;
        }

        public static string Press(string path)
        {
            if (!(s_pressed is null) || !(s_mouseTarget is null)) Release();
            string err = Target(path, out GameObject go);
            if (err != null) return err;
            Vector2 pos = ScreenPos(go);
            Input.SetPointer(pos);
            Input.Down();
            s_ped = NewPointer(go, pos);
            PointerEventData ped = s_ped;
            Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(ped));
            GameObject press = Send<IPointerDownHandler>(go, h => h.OnPointerDown(ped));
            ped.pointerPress = press ?? Handler<IPointerClickHandler>(go);
            s_pressed = go;
            // Unity's event system sends OnInitializePotentialDrag to the drag handler at press
            // time; the stub sends no such event.
            s_dragTarget = Handler<IDragHandler>(go) ?? Handler<IBeginDragHandler>(go);
            ped.pointerDrag = s_dragTarget;
            s_dragging = false;
            if (go.GetComponent<Collider2D>() != null) { s_mouseTarget = go; MouseMessage(go, "OnMouseDown"); }
            return null;
        }

        public static string Mouse(float x, float y)
        {
            Vector2 pos = new Vector2(x, y);
            Input.SetPointer(pos);
            // With nothing pressed, a move only sets Input's pointer; no enter or exit events
            // follow it, as Unity's hover tracking would send.
            if (s_ped == null) return null;
            PointerEventData ped = s_ped;
            ped.position = pos;
            if (!(s_dragTarget is null) && !s_dragTarget.m_destroyed)
            {
                // Dragging begins on the first move of any length, unlike Unity, which waits until
                // the pointer has moved past the EventSystem's drag threshold in pixels.
                if (!s_dragging)
                {
                    s_dragging = true; ped.dragging = true;
                    Send<IBeginDragHandler>(s_dragTarget, h => h.OnBeginDrag(ped));
                }
                Send<IDragHandler>(s_dragTarget, h => h.OnDrag(ped));
            }
            // OnMouseDrag fires once per Mouse command, whereas Unity sends it every frame while
            // the button stays down after pressing a collider.
            if (!(s_mouseTarget is null)) MouseMessage(s_mouseTarget, "OnMouseDrag");
            return null;
        }

        public static string Release()
        {
            Input.Up();
            PointerEventData ped = s_ped;
            GameObject pressed = s_pressed, mouse = s_mouseTarget, drag = s_dragTarget;
            bool dragged = s_dragging;
            s_ped = null; s_pressed = s_mouseTarget = s_dragTarget = null; s_dragging = false;
            if (ped == null) return null;
            if (!(ped.pointerPress is null) && !ped.pointerPress.m_destroyed) Send<IPointerUpHandler>(ped.pointerPress, h => h.OnPointerUp(ped));
            // No OnDrop is sent at release, though Unity's event system sends one to the drop
            // handler under the pointer after a drag.
            if (dragged && !(drag is null) && !drag.m_destroyed) Send<IEndDragHandler>(drag, h => h.OnEndDrag(ped));
            // As in Unity, a release away from the pressed object (moved off its rect) clicks nothing.
            bool away = !(pressed is null) && pressed.m_transform is RectTransform rt
                && (Math.Abs(ped.position.x - ScreenPos(pressed).x) > rt.sizeDelta.x / 2 || Math.Abs(ped.position.y - ScreenPos(pressed).y) > rt.sizeDelta.y / 2);
            // Whether the release lands on the pressed object is judged from its sizeDelta around
            // its transform position, with no pivot, scale or overlap taken into account; Unity
            // raycasts at the release point instead.
            if (!dragged && !away && !(pressed is null) && pressed.activeInHierarchy)
            {
                GameObject click = Handler<IPointerClickHandler>(pressed);
                if (!(click is null) && ReferenceEquals(click, ped.pointerPress)) Send<IPointerClickHandler>(click, h => h.OnPointerClick(ped));
            }
            if (!(pressed is null) && !pressed.m_destroyed) Send<IPointerExitHandler>(pressed, h => h.OnPointerExit(ped));
            if (!(mouse is null))
            {
                MouseMessage(mouse, "OnMouseUp");
                if (!dragged) MouseMessage(mouse, "OnMouseUpAsButton");
            }
            return null;
        }

        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject r in s_roots.ToArray()) ShowObject(r, 0, sb);
            return sb.ToString().TrimEnd('\n');
        }
        static void ShowObject(GameObject g, int depth, StringBuilder sb)
        {
            if (!g.m_active || g.m_destroyed) return;
            sb.Append(' ', depth * 2).Append(g.m_name);
            foreach (Component c in g.m_components)
            {
                if (c is Behaviour b && !b.m_Enabled) continue;
                switch (c)
                {
                    case InputField f: sb.Append(" [input \"").Append(Esc(f.text)).Append("\"]"); break;
                    case Text t: if (t.text.Length > 0) sb.Append(" \"").Append(Esc(t.text)).Append('"'); break;
                    case Toggle tg: sb.Append(tg.isOn ? " [on]" : " [off]"); break;
                    case Slider s: sb.Append(" [").Append(s.value.ToString("0.##", CultureInfo.InvariantCulture)).Append(']'); break;
                    case Button bt: sb.Append(bt.interactable ? " [button]" : " [button, disabled]"); break;
                }
            }
            sb.Append('\n');
            foreach (Transform c in g.m_transform.m_children.ToArray()) ShowObject(c.m_go, depth + 1, sb);
        }
        static string Esc(string s) { return s.Replace("\r", "").Replace("\n", "\\n"); }

        public static string Execute(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return null;
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp), rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            switch (cmd)
            {
                case "click": return Click(rest);
                case "type":
                    {
                        // type PATH TEXT, or type "PATH WITH SPACES" TEXT
                        int s2 = rest.StartsWith("\"") ? rest.IndexOf('"', 1) + 1 : rest.IndexOf(' ');
                        if (s2 <= 0) s2 = rest.Length;
                        return Type(rest.Substring(0, s2).Trim('"'), s2 < rest.Length ? rest.Substring(s2 + 1) : "");
                    }
                case "press": return Press(rest);
                case "release": return Release();
                case "mouse":
                    {
                        string[] xy = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (xy.Length < 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                            || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) return "error: mouse X Y";
                        return Mouse(x, y);
                    }
                case "show": return Show();
                default: return "error: unknown command " + cmd;
            }
        }

        // The host loop: commands from input between frames, paced at Application.targetFrameRate.
        public static void RunHost(TextReader input)
        {
            ConcurrentQueue<string> queue = new ConcurrentQueue<string>();
            bool eof = false;
            Thread reader = new Thread(() =>
            {
                string l;
                while ((l = input.ReadLine()) != null) queue.Enqueue(l);
                eof = true;
            }) { IsBackground = true };
            reader.Start();
            int waitFrames = 0;
            Run(() =>
            {
                if (waitFrames > 0) { waitFrames--; return true; }
                if (!queue.TryDequeue(out string line)) return !(eof && queue.IsEmpty);
                string t = line.Trim();
                if (t == "quit" || t == "exit") return false;
                if (t.StartsWith("wait"))
                {
                    if (!float.TryParse(t.Substring(4).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float secs))
                    { Console.Out.WriteLine("error: wait SECONDS"); return true; }
                    int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
                    waitFrames = (int)Math.Round(secs * fps);
                    return true;
                }
                string result = Execute(line);
                if (result != null) Console.Out.WriteLine(result);
                return true;
            });
        }
    }
}
