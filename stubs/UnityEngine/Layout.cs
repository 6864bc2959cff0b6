// Part of the engine stand-in for Unity (UnityEngine): the layout reader (scenes and prefabs), the deep copy
// behind Object.Instantiate, Resources and SceneManager.
//
// ======================= LAYOUT FORMAT (scenes and prefabs) =======================
// One plain JSON format (comments // and trailing commas allowed) for both:
//   scene  : Scenes/<SceneName>.json beside the binaries (src/Scenes/ in the repo); its roots are the scene.
//   prefab : Resources/<path>.json (src/Resources/ in the repo); Resources.Load("<path>") returns its one root
//            as a GameObject asset (named after the file, not in the scene, never updated); Instantiate
//            copies it into the scene.
// Top level: {"objects": [ OBJECT, ... ]}  (a prefab may also be a single OBJECT at top level).
// OBJECT keys (all optional but name):
//   "name": "btn_ok"            "active": false (default true)   "tag": "Player"   "layer": 5
//   "pos": [x, y] or [x, y, z]  local position (for UI under a root Canvas: pixels from the canvas centre)
//   "rot": z  or [x, y, z]      local euler angles in degrees
//   "scale": [x, y] or [x, y, z]
//   "size": [w, h]              RectTransform.sizeDelta; "rect": true makes the transform a RectTransform
//                               (any UI component does that by itself)
//   "components": [ COMPONENT, ... ]       "children": [ OBJECT, ... ]   (order = GetChild order)
//   "prefab": "Prefabs/x"       this object is a copy of that prefab; name/active/tag/pos/... override its
//                               values, listed components and children are added to it.
// COMPONENT: {"type": "TypeName", field: value, ...}  or just "TypeName".
//   TypeName: an engine type (Button, Text, Image, BoxCollider2D, Rigidbody2D, Animation, AudioSource,
//   Camera, Canvas, RectTransform, ...) or any class of the game (GsLogin, HealthScript, ...); a full name
//   ("UnityEngine.UI.Text") also works. Type names are looked up in all loaded assemblies.
//   Each other key names a field or property of the component: the game's fields by their name (public or
//   [SerializeField] private); engine components by their Unity property names (text, sprite, color,
//   isOn, value, onClick, size, offset, radius, isTrigger, gravityScale, isKinematic, clip, clips,
//   wrapMode, sortingOrder, enabled, ...). The reserved key "type" is the component type: a field that is
//   itself called "type" goes inside "fields": {"type": ...} (all keys of "fields" are applied likewise).
// VALUES:
//   numbers, strings, true/false, null; enums by name ("Loop") or number; arrays for T[] and List<T>;
//   Vector2/3 [x,y(,z)] or {"x":..,"y":..}; Color [r,g,b(,a)] (0..1) or "#RRGGBB(AA)"; Rect [x,y,w,h];
//   a nested plain [Serializable] class as an object of its fields;
//   a reference to an object of the same layout by path from a root ("UICanvas/Panel/btn_ok"; in a prefab
//     the root's own name may be left out): {"ref": "UICanvas/Panel/btn_ok", "type": "Button"}
//     ("type" = the component to take from that object; left out = what the field's type says, a field of
//     type GameObject gets the object, Transform its transform);
//   a reference to an asset by Resources path: {"asset": "Icon/ArmSprites/pic_10001", "type": "Sprite"}
//     ("type" optional: Sprite, Texture2D, TextAsset, AudioClip, GameObject, Font);
//   events (Button "onClick", Toggle "onValueChanged", InputField "onEndEdit"/"onValueChanged", Slider
//     "onValueChanged"): an array of listeners
//     [{"target": "GsLogin", "type": "GsLogin", "method": "onBtnClick"}, ...]
//     target = object path, type = component on it ("GameObject" for the object itself, e.g. method
//     "SetActive" with "arg": false). The method takes no argument, or the event's value (bool, string,
//     float), or "arg" (a fixed value or {"ref": ...}); a method taking a GameObject without "arg" gets the
//     object that carries the event (the button).
//   Animation: {"type": "Animation", "clip": "Ani_Gsloading", "playAutomatically": false,
//     "clips": [{"name": "LuckDraw_ani", "length": 2.0, "wrapMode": "Once",
//                "events": [{"time": 1.9, "function": "LuckDrawEndEvent", "intParameter": 0}]}]}
//     (an inline object for an asset-typed field creates that asset: here AnimationClip; "clip" may name
//     one of "clips" by its name); events call that method on the object's MonoBehaviours at their time.
//   Colliders: {"type": "BoxCollider2D", "size": [1, 2], "offset": [0, 0.5], "isTrigger": true},
//     {"type": "CircleCollider2D", "radius": 0.5}; {"type": "Rigidbody2D", "gravityScale": 0, "isKinematic": true}
// EXAMPLE (Scenes/GsLogin.json):
// {"objects": [
//   {"name": "Main Camera", "tag": "MainCamera", "pos": [0, 0, -10],
//    "components": [{"type": "Camera", "orthographicSize": 5}, "AudioSource"]},
//   {"name": "UICanvas", "components": ["Canvas", "GraphicRaycaster"], "children": [
//     {"name": "name", "size": [300, 40], "components": [{"type": "InputField", "textComponent": {"ref": "UICanvas/name/Text"}}],
//      "children": [{"name": "Text", "components": [{"type": "Text", "text": ""}]}]},
//     {"name": "btn_login", "pos": [0, -100], "components": [{"type": "Image", "sprite": {"asset": "UI/btn"}},
//       {"type": "Button", "onClick": [{"target": "GsLogin", "type": "GsLogin", "method": "onBtnClick"}]}]}]},
//   {"name": "GsLogin", "components": [{"type": "GsLogin", "m_name": {"ref": "UICanvas/name", "type": "InputField"}}]}]}
// ==================================================================================
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Layout
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly JsonDocumentOptions s_opts = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };

        class Ctx
        {
            public string file;
            public List<GameObject> roots = new List<GameObject>();
            public List<(Component c, JsonElement e)> pending = new List<(Component, JsonElement)>();
        }

        // Builds the objects of a layout file (not in the scene, no callbacks run yet).
        internal static List<GameObject> Build(string file)
        {
            Ctx ctx = new Ctx { file = file };
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), s_opts))
            {
                JsonElement root = doc.RootElement;
                IEnumerable<JsonElement> objs;
                if (root.ValueKind == JsonValueKind.Array) objs = root.EnumerateArray();
                else if (root.TryGetProperty("objects", out JsonElement arr)) objs = arr.EnumerateArray();
                else objs = new[] { root };
                foreach (JsonElement o in objs) ctx.roots.Add(MakeObject(o, null, ctx));
                foreach (var (c, e) in ctx.pending) ApplyComponent(c, e, ctx);
            }
            return ctx.roots;
        }

        static GameObject MakeObject(JsonElement e, Transform parent, Ctx ctx)
        {
            GameObject go;
            if (e.TryGetProperty("prefab", out JsonElement pf))
            {
                GameObject asset = Resources.Load(pf.GetString(), typeof(GameObject)) as GameObject;
                if (asset == null) { Debug.LogError(ctx.file + ": prefab " + pf.GetString() + " not found"); go = new GameObject(pf.GetString(), false); }
                else go = Cloner.CloneTree(asset, out _);
            }
            else go = new GameObject("GameObject", false);
            if (!(parent is null)) { go.m_transform.m_parent = parent; parent.m_children.Add(go.m_transform); }
            Transform t = go.m_transform;
            foreach (JsonProperty p in e.EnumerateObject())
            {
                JsonElement v = p.Value;
                switch (p.Name)
                {
                    case "name": go.m_name = v.GetString(); break;
                    case "active": go.m_active = v.GetBoolean(); break;
                    case "tag": go.m_tag = v.GetString(); break;
                    case "layer": go.m_layer = v.GetInt32(); break;
                    case "pos": t.m_LocalPosition = (Vector3)Convert(v, typeof(Vector3), ctx, go); break;
                    case "rot":
                        t.m_LocalRotation = v.ValueKind == JsonValueKind.Number ? Quaternion.Euler(0, 0, v.GetSingle())
                            : Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), ctx, go));
                        break;
                    case "scale":
                        Vector3 s = (Vector3)Convert(v, typeof(Vector3), ctx, go);
                        if (v.ValueKind == JsonValueKind.Array && v.GetArrayLength() == 2) s.z = 1;
                        t.m_LocalScale = s;
                        break;
                    case "size": EngineRuntime.UpgradeToRect(go).m_SizeDelta = (Vector2)Convert(v, typeof(Vector2), ctx, go); t = go.m_transform; break;
                    case "rect": if (v.GetBoolean()) t = EngineRuntime.UpgradeToRect(go); break;
                }
            }
            if (e.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement ce in comps.EnumerateArray())
                {
                    string tn = ce.ValueKind == JsonValueKind.String ? ce.GetString() : ce.GetProperty("type").GetString();
                    Type type = FindType(tn, typeof(Component));
                    if (type == null) { Debug.LogError(ctx.file + ": unknown component type " + tn); continue; }
                    Component c = EngineRuntime.CreateComponent(go, type);
                    if (c is MonoBehaviour && !IsEngine(type)) Normalize(c, 0);
                    if (ce.ValueKind == JsonValueKind.Object) ctx.pending.Add((c, ce));
                }
            if (e.TryGetProperty("children", out JsonElement ch))
                foreach (JsonElement c in ch.EnumerateArray()) MakeObject(c, go.m_transform, ctx);
            return go;
        }

        static void ApplyComponent(Component c, JsonElement e, Ctx ctx)
        {
            foreach (JsonProperty p in e.EnumerateObject())
            {
                if (p.Name == "type" || (c is Animation && p.Name == "clip" && p.Value.ValueKind == JsonValueKind.String)) continue;
                if (p.Name == "fields") { foreach (JsonProperty f in p.Value.EnumerateObject()) SetMember(c, f.Name, f.Value, ctx, c.m_go); continue; }
                SetMember(c, p.Name, p.Value, ctx, c.m_go);
            }
            if (c is Animation anim && e.TryGetProperty("clip", out JsonElement cl) && cl.ValueKind == JsonValueKind.String)
                anim.m_Clip = anim.m_Clips.Find(x => x != null && x.name == cl.GetString());
        }

        // Sets field "name", else field "m_Name", else a settable property "name".
        static void SetMember(object target, string name, JsonElement v, Ctx ctx, GameObject owner)
        {
            Type t = target.GetType();
            FieldInfo f = FindField(t, name) ?? FindField(t, "m_" + char.ToUpperInvariant(name[0]) + name.Substring(1));
            try
            {
                if (f != null) { f.SetValue(target, Convert(v, f.FieldType, ctx, owner, f.GetValue(target))); return; }
                PropertyInfo p = t.GetProperty(name, Inst);
                if (p != null && p.CanWrite) { p.SetValue(target, Convert(v, p.PropertyType, ctx, owner, p.CanRead ? p.GetValue(target) : null)); return; }
            }
            catch (Exception ex) { Debug.LogError(ctx.file + ": " + t.Name + "." + name + ": " + (ex.InnerException ?? ex).Message); return; }
            if (target is AnimationClip && name == "name") { ((AnimationClip)target).name = v.GetString(); return; }
            Debug.LogWarning(ctx.file + ": " + t.Name + " has no field " + name);
        }

        static FieldInfo FindField(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Inst | BindingFlags.DeclaredOnly);
                if (f != null && !f.IsInitOnly) return f;
            }
            return null;
        }

        static object Convert(JsonElement v, Type t, Ctx ctx, GameObject owner, object existing = null)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            Type nt = Nullable.GetUnderlyingType(t);
            if (nt != null) t = nt;
            if (t == typeof(object))
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Number ? (object)v.GetDouble()
                    : v.ValueKind == JsonValueKind.True ? true : v.ValueKind == JsonValueKind.False ? false : (object)v.GetRawText();
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.ValueKind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
            if (t.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.Number) return Enum.ToObject(t, v.GetInt64());
                return Enum.Parse(t, v.GetString().Replace("|", ","), true);
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble();
                return System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Quaternion) || t == typeof(Rect) || t == typeof(Color))
                return Struct(v, t);
            if (typeof(UnityEventBase).IsAssignableFrom(t))
            {
                UnityEventBase ev = existing as UnityEventBase ?? (UnityEventBase)Activator.CreateInstance(t, true);
                foreach (JsonElement call in v.EnumerateArray()) ev.AddPersistent(Listener(call, ctx, owner));
                return ev;
            }
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach (JsonElement x in v.EnumerateArray()) l.Add(Convert(x, et, ctx, owner));
                if (!t.IsArray) return l;
                Array a = Array.CreateInstance(et, l.Count); l.CopyTo(a, 0); return a;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("ref", out JsonElement r))
                    return Ref(r.GetString(), v.TryGetProperty("type", out JsonElement rt) ? rt.GetString() : null, t, ctx);
                if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("asset", out JsonElement a))
                {
                    Type at = v.TryGetProperty("type", out JsonElement tt) ? FindType(tt.GetString(), typeof(Object)) : t;
                    Object o = Resources.Load(a.GetString(), at ?? t);
                    if (o == null) Debug.LogError(ctx.file + ": asset " + a.GetString() + " not found");
                    return o;
                }
                if (v.ValueKind == JsonValueKind.Object && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
                {
                    Object inline = (Object)Activator.CreateInstance(t, true);
                    foreach (JsonProperty p in v.EnumerateObject()) SetMember(inline, p.Name, p.Value, ctx, owner);
                    return inline;
                }
                throw new FormatException("expected {\"ref\":..} or {\"asset\":..} for a " + t.Name);
            }
            object obj = existing ?? Activator.CreateInstance(t, true);
            foreach (JsonProperty p in v.EnumerateObject()) SetMember(obj, p.Name, p.Value, ctx, owner);
            return obj;
        }

        static object Struct(JsonElement v, Type t)
        {
            float[] n = new float[4];
            int count = 0;
            if (v.ValueKind == JsonValueKind.String && t == typeof(Color))
            {
                string h = v.GetString().TrimStart('#');
                for (int i = 0; i < 4; i++) n[i] = i * 2 + 2 <= h.Length ? System.Convert.ToInt32(h.Substring(i * 2, 2), 16) / 255f : 1f;
                count = 4;
            }
            else if (v.ValueKind == JsonValueKind.Array) foreach (JsonElement x in v.EnumerateArray()) { if (count < 4) n[count] = x.GetSingle(); count++; }
            else
            {
                string[] keys = t == typeof(Color) ? new[] { "r", "g", "b", "a" } : t == typeof(Rect) ? new[] { "x", "y", "width", "height" } : new[] { "x", "y", "z", "w" };
                if (t == typeof(Color)) n[3] = 1;
                for (int i = 0; i < 4; i++) if (v.TryGetProperty(keys[i], out JsonElement x)) { n[i] = x.GetSingle(); count = Math.Max(count, i + 1); }
            }
            if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
            if (t == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
            if (t == typeof(Quaternion)) return count == 4 ? new Quaternion(n[0], n[1], n[2], n[3]) : Quaternion.Euler(n[0], n[1], n[2]);
            return new Color(n[0], n[1], n[2], count >= 4 ? n[3] : 1);
        }

        static PersistentCall Listener(JsonElement e, Ctx ctx, GameObject owner)
        {
            PersistentCall c = new PersistentCall();
            string path = e.GetProperty("target").GetString();
            string type = e.TryGetProperty("type", out JsonElement te) ? te.GetString() : "GameObject";
            c.target = Ref(path, type, typeof(Object), ctx);
            c.methodName = e.GetProperty("method").GetString();
            if (e.TryGetProperty("arg", out JsonElement a))
            {
                c.hasArgument = true;
                c.argument = a.ValueKind == JsonValueKind.Object && a.TryGetProperty("ref", out JsonElement r)
                    ? Ref(r.GetString(), a.TryGetProperty("type", out JsonElement rt) ? rt.GetString() : null, typeof(Object), ctx)
                    : Convert(a, typeof(object), ctx, owner);
            }
            else if (!(c.target is null))
            {
                MethodInfo[] ms = c.target.GetType().GetMethods(Inst).Where(m => m.Name == c.methodName).ToArray();
                if (ms.Length == 0) Debug.LogError(ctx.file + ": no method " + c.methodName + " on " + type);
                else if (ms.All(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(GameObject)))
                {
                    c.hasArgument = true; c.argument = owner;
                }
            }
            return c;
        }

        static Object Ref(string path, string typeName, Type fieldType, Ctx ctx)
        {
            GameObject go = Resolve(path, ctx);
            if (go is null) { Debug.LogError(ctx.file + ": no object at path " + path); return null; }
            Type t = typeName != null ? FindType(typeName, typeof(Object)) : fieldType;
            if (t == null) { Debug.LogError(ctx.file + ": unknown type " + typeName); return null; }
            if (t == typeof(GameObject) || t == typeof(Object)) return go;
            if (t == typeof(RectTransform) || t == typeof(Transform)) return go.m_transform;
            Component c = go.GetComponent(t);
            if (c is null) Debug.LogError(ctx.file + ": object " + path + " has no " + t.Name);
            return c;
        }

        static GameObject Resolve(string path, Ctx ctx)
        {
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (GameObject r in ctx.roots)
                if (r.m_name == parts[0]) { Transform t = parts.Length > 1 ? r.m_transform.Find(parts[1]) : r.m_transform; if (!(t is null)) return t.m_go; }
            if (ctx.roots.Count == 1)
            {
                Transform t = path.Trim('/').Length == 0 ? ctx.roots[0].m_transform : ctx.roots[0].m_transform.Find(path.Trim('/'));
                if (!(t is null)) return t.m_go;
            }
            return null;
        }

        // Converts a fixed listener argument to the method's parameter type.
        internal static object ConvertSimple(object v, Type t)
        {
            if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return v is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, System.Convert.ToInt64(v));
            return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        // ---------------- types ----------------
        static Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        internal static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        internal static Type FindType(string name, Type baseType)
        {
            string key = baseType.Name + ":" + name;
            if (s_types.TryGetValue(key, out Type found)) return found;
            for (int pass = 0; pass < 2 && found == null; pass++)
            {
                // The game and the plug-ins it references (ShareSDK's component sits in a scene).
                if (pass == 1) { try { foreach (AssemblyName r in Assembly.Load(new AssemblyName("Game")).GetReferencedAssemblies()) Assembly.Load(r); } catch { } }
                List<Type> hits = new List<Type>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.IsDynamic) continue;
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    foreach (Type t in types)
                        if ((t.FullName == name || t.Name == name) && baseType.IsAssignableFrom(t)) hits.Add(t);
                }
                found = hits.FirstOrDefault(t => t.FullName == name) ?? hits.FirstOrDefault(t => !IsEngine(t)) ?? hits.FirstOrDefault();
            }
            if (found != null) s_types[key] = found;
            return found;
        }

        // ---------------- Unity serialization rules ----------------
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType, 0);
        }
        static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return depth == 0 && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], 1);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            if (IsEngine(t)) return t.IsValueType || typeof(UnityEventBase).IsAssignableFrom(t) || t.IsDefined(typeof(SerializableAttribute), false);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType;
        }
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Inst | BindingFlags.DeclaredOnly))
                    if (IsEngine(t) ? !(f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) && t != typeof(Object) && t != typeof(Component) : IsSerialized(f))
                        yield return f;
        }

        // As after Unity deserialization: serialized strings, arrays, lists and plain classes are never null.
        internal static void Normalize(object o, int depth)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(o.GetType()))
            {
                if (IsEngine(f.DeclaringType) || f.FieldType.IsValueType || f.GetValue(o) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, "");
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (!typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Inst, null, Type.EmptyTypes, null) != null)
                {
                    object n = Activator.CreateInstance(t, true);
                    Normalize(n, depth + 1);
                    f.SetValue(o, n);
                }
            }
        }
    }

    // Object.Instantiate: a deep copy of a hierarchy with every component and its serialized fields;
    // references into the copied hierarchy point to the copies, others (assets, outside objects) are kept.
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_go;
            if (srcGo is null)
            {
                Object copy = original.ShallowCopy();
                copy.m_name = original.m_name + "(Clone)";
                return copy;
            }
            GameObject go = CloneTree(srcGo, out Dictionary<Object, Object> map);
            go.m_name = srcGo.m_name + "(Clone)";
            Transform st = srcGo.m_transform, t = go.m_transform;
            Vector3 wp = st.position; Quaternion wr = st.rotation;
            if (parent is null)
            {
                go.m_inScene = true; SetScene(t);
                EngineRuntime.s_roots.Add(go);
                t.m_LocalPosition = pos ?? wp; t.m_LocalRotation = rot ?? wr;
            }
            else
            {
                t.SetParent(parent, false);
                if (pos.HasValue) { t.position = pos.Value; t.rotation = rot ?? Quaternion.identity; }
                else if (worldSpace) { t.position = wp; t.rotation = wr; }
            }
            EngineRuntime.Activate(go);
            return map[original];
        }

        static void SetScene(Transform t)
        {
            t.m_go.m_inScene = true;
            foreach (Transform c in t.m_children) SetScene(c);
        }

        // Copies the hierarchy (outside the scene, no callbacks).
        internal static GameObject CloneTree(GameObject src, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<(Component, Component)> pairs = new List<(Component, Component)>();
            GameObject go = CloneGo(src, map, pairs);
            foreach (var (s, d) in pairs)
            {
                CopyFields(s, d, map, 0);
                if (d is MonoBehaviour && !Layout.IsEngine(d.GetType())) Layout.Normalize(d, 0);
            }
            return go;
        }

        static GameObject CloneGo(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject go = new GameObject(src.m_name, false) { m_active = src.m_active, m_tag = src.m_tag, m_layer = src.m_layer };
            if (src.m_transform is RectTransform) EngineRuntime.UpgradeToRect(go);
            map[src] = go;
            foreach (Component c in src.m_components)
            {
                if (c.m_destroyed) continue;
                Component d = c is Transform ? go.m_transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) { d.m_go = go; go.m_components.Add(d); }
                map[c] = d;
                pairs.Add((c, d));
            }
            foreach (Transform ch in src.m_transform.m_children)
            {
                if (ch.m_go.m_destroyed) continue;
                GameObject cg = CloneGo(ch.m_go, map, pairs);
                cg.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cg.m_transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Layout.SerializedFields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth + 1));
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t == typeof(decimal) || depth > 10) return v;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) r.Add(CloneValue(x, map, depth + 1));
                return r;
            }
            if (v is Delegate || (t.Namespace != null && t.Namespace.StartsWith("System"))) return v;
            if (t.IsValueType && Layout.IsEngine(t)) return v;
            object n = Activator.CreateInstance(t, true);
            CopyFields(v, n, map, depth);
            return n;
        }
    }

    // Assets from the Resources folder beside the binaries: path without extension, any case.
    // .json prefab layout (GameObject), .txt/.bytes TextAsset, .png/.jpg Sprite or Texture2D,
    // .mp3/.wav/.ogg AudioClip, .ttf/.otf Font. Loaded assets are cached.
    public static class Resources
    {
        static Dictionary<string, List<string>> s_index;
        static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static string Root { get { return Path.Combine(EngineRuntime.DataRoot, "Resources"); } }

        static Dictionary<string, List<string>> Index
        {
            get
            {
                if (s_index != null) return s_index;
                s_index = new Dictionary<string, List<string>>();
                if (Directory.Exists(Root))
                    foreach (string f in Directory.GetFiles(Root, "*", SearchOption.AllDirectories))
                    {
                        string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
                        string key = Key(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
                        if (!s_index.TryGetValue(key, out List<string> l)) s_index[key] = l = new List<string>();
                        l.Add(f);
                    }
                return s_index;
            }
        }
        static string Key(string p) { return p.Replace('\\', '/').Trim('/').ToLowerInvariant(); }
        internal static void Refresh() { s_index = null; s_cache.Clear(); }

        static string Kind(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": return "prefab";
                case ".png": case ".jpg": case ".jpeg": return "image";
                case ".mp3": case ".wav": case ".ogg": return "audio";
                case ".ttf": case ".otf": return "font";
                case ".meta": return null;
                default: return "text";
            }
        }
        static bool Fits(string kind, Type t)
        {
            if (t == typeof(Object)) return kind != null;
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) return kind == "prefab";
            if (t == typeof(Sprite) || t == typeof(Texture2D) || t == typeof(Texture)) return kind == "image";
            if (t == typeof(TextAsset)) return kind == "text" || kind == "prefab";
            if (t == typeof(AudioClip)) return kind == "audio";
            if (t == typeof(Font)) return kind == "font";
            return false;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null || !Index.TryGetValue(Key(path), out List<string> files)) return null;
            foreach (string f in files.OrderBy(x => Kind(x) == "text" ? 1 : 0))
                if (Fits(Kind(f), systemTypeInstance)) return LoadFile(f, systemTypeInstance);
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string k = Key(path ?? "");
            List<Object> l = new List<Object>();
            foreach (var e in Index.OrderBy(x => x.Key, StringComparer.Ordinal))
                if (k.Length == 0 || e.Key.StartsWith(k + "/") || e.Key == k)
                    foreach (string f in e.Value)
                        if (Fits(Kind(f), systemTypeInstance)) { Object o = LoadFile(f, systemTypeInstance); if (o != null) l.Add(o); }
            return l.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation op = new AsyncOperation(); op.Finish(); return op; }

        static Object LoadFile(string file, Type t)
        {
            string kind = Kind(file);
            if (t == typeof(TextAsset)) kind = "text";
            string as_ = kind == "image" ? (t == typeof(Texture2D) || t == typeof(Texture) ? "texture" : t == typeof(Object) ? "texture" : "sprite") : kind;
            string ck = file + "|" + as_;
            if (s_cache.TryGetValue(ck, out Object cached) && !Object.IsNull(cached))
                return typeof(Component).IsAssignableFrom(t) ? ((GameObject)cached).GetComponent(t) : cached;
            string name = Path.GetFileNameWithoutExtension(file);
            Object o = null;
            switch (as_)
            {
                case "text": o = new TextAsset { m_bytes = File.ReadAllBytes(file) }; break;
                case "font": o = new Font(name); break;
                case "audio": o = new AudioClip(); break;
                case "texture": o = Texture(file); break;
                case "sprite":
                    Texture2D tex = (Texture2D)(LoadFile(file, typeof(Texture2D)));
                    o = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height));
                    break;
                case "prefab":
                    List<GameObject> roots = Layout.Build(file);
                    if (roots.Count == 0) return null;
                    o = roots[0];
                    break;
            }
            if (o == null) return null;
            o.m_name = name;
            s_cache[ck] = o;
            return typeof(Component).IsAssignableFrom(t) ? ((GameObject)o).GetComponent(t) : o;
        }

        static Texture2D Texture(string file)
        {
            byte[] head = new byte[24];
            using (FileStream fs = File.OpenRead(file)) fs.ReadAtLeast(head, 24, false);
            bool png = head[0] == 137 && head[1] == 80;
            int w = png ? Texture2D.PngSize(head, 16) : 1, h = png ? Texture2D.PngSize(head, 20) : 1;
            return new Texture2D(Math.Max(1, w), Math.Max(1, h));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_name;
        public string name { get { return m_name; } }
        public string path { get { return "Scenes/" + m_name + ".json"; } }
        public int buildIndex { get { return SceneManager.IndexOf(m_name); } }
        public bool isLoaded { get { return m_name != null; } }
        public bool IsValid() { return m_name != null; }
        public GameObject[] GetRootGameObjects() { return EngineRuntime.s_roots.FindAll(g => !g.m_keep).ToArray(); }
    }

    // Scenes are layouts Scenes/<name>.json beside the binaries (see Layout.cs for the format).
    public static class SceneManager
    {
        static Scene s_active;
        static string s_pending;
        class Op { public AsyncOperation op; public string name; }
        static List<Op> s_ops = new List<Op>();

        static string Dir { get { return Path.Combine(EngineRuntime.DataRoot, "Scenes"); } }
        static string[] Names()
        {
            if (!Directory.Exists(Dir)) return new string[0];
            return Directory.GetFiles(Dir, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(x => x, StringComparer.Ordinal).ToArray();
        }
        internal static int IndexOf(string name) { return Array.IndexOf(Names(), name); }
        static string FileOf(string name)
        {
            return Directory.Exists(Dir) ? Directory.GetFiles(Dir, "*.json").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
        }

        public static Scene GetActiveScene() { return s_active; }

        // Loads at the start of the next frame, as Unity does.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (FileOf(sceneName) == null) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return; }
            s_pending = sceneName;
        }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Names()[sceneBuildIndex]); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(Names()[sceneBuildIndex]); }
        // progress rises to 0.9 over two frames and stays there while allowSceneActivation is false;
        // the next frame after it is true the scene is swapped and the operation is done.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (FileOf(sceneName) == null) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return null; }
            AsyncOperation op = new AsyncOperation();
            s_ops.Add(new Op { op = op, name = sceneName });
            return op;
        }

        internal static void ProcessPending()
        {
            if (s_pending != null) { string n = s_pending; s_pending = null; LoadNow(n); }
            foreach (Op o in s_ops.ToArray())
            {
                if (o.op.m_progress < 0.9f) { o.op.m_progress = Math.Min(0.9f, o.op.m_progress + 0.45f); continue; }
                if (!o.op.m_allow) continue;
                s_ops.Remove(o);
                LoadNow(o.name);
                o.op.Finish();
            }
        }

        internal static void Reset() { s_pending = null; s_ops.Clear(); s_active = new Scene(); }

        // Destroys every root not kept by DontDestroyOnLoad, builds the layout, runs Awake/OnEnable.
        internal static void LoadNow(string name)
        {
            string file = FileOf(name);
            if (file == null) { Debug.LogError("Scene '" + name + "' not found in " + Dir); return; }
            foreach (GameObject g in EngineRuntime.s_roots.ToArray()) if (!g.m_keep) EngineRuntime.DestroyNow(g);
            s_active = new Scene { m_name = Path.GetFileNameWithoutExtension(file) };
            List<GameObject> roots = Layout.Build(file);
            foreach (GameObject r in roots) { SetScene(r.m_transform); EngineRuntime.s_roots.Add(r); }
            Time.s_levelLoad = Time.s_time;
            foreach (GameObject r in roots) EngineRuntime.Activate(r);
        }
        static void SetScene(Transform t)
        {
            t.m_go.m_inScene = true;
            foreach (Transform c in t.m_children) SetScene(c);
        }
    }
}
