// Stand-in for the Unity engine (not rebuilt): serialized fields, JsonUtility and Resources over JSON asset files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    // The one field walker behind Instantiate, JsonUtility and Resources.
    internal static class Ser
    {
        static readonly Dictionary<Type, FieldInfo[]> fields = new();

        internal sealed class Ctx
        {
            internal readonly List<(string name, Type type, Action<object> set)> refs = new();
        }

        internal static FieldInfo[] Fields(Type t)
        {
            if (fields.TryGetValue(t, out var r)) return r;
            var l = new List<FieldInfo>();
            for (var b = t; b != null && b != typeof(object); b = b.BaseType)
                l.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSer(f.FieldType)));
            return fields[t] = l.ToArray();
        }

        // The element type when t is a serializable list (not an array), else null.
        internal static Type ListOf(Type t) => t.IsArray || t.IsInterface || t.GetConstructor(Type.EmptyTypes) == null ? null
            : t.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>))?.GetGenericArguments()[0];

        /// <summary>
        /// T[][] and List&lt;List&lt;T&gt;&gt; pass this check, so nested collections are copied
        /// and read here, unlike Unity, whose serializer skips them.
        /// </summary>
        static bool IsSer(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray ? t.GetArrayRank() == 1 && IsSer(t.GetElementType())
                : ListOf(t) is Type e ? IsSer(e) : t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly);

        internal static void CopyFields(object s, object d, Dictionary<object, object> map)
        {
            foreach (var f in Fields(s.GetType())) f.SetValue(d, Copy(f.GetValue(s), map));
        }

        // Deep copy; Unity objects are remapped through map when cloned, else shared.
        static object Copy(object v, Dictionary<object, object> map)
        {
            if (v is null || v is string) return v;
            if (v is Object u) return map != null && map.TryGetValue(u, out var m) ? m : u;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum) return v;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map), i);
                return r;
            }
            if (v is IList l && ListOf(t) != null)
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (var x in l) r.Add(Copy(x, map));
                return r;
            }
            var o = Activator.CreateInstance(t, true);
            CopyFields(v, o, map);
            return o;
        }

        // Reads a JSON value as type t; "#Name" references are handed to cx and set later through set.
        internal static object Read(JsonNode n, Type t, object old, Ctx cx, Action<object> set)
        {
            if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            bool text = n.GetValueKind() == JsonValueKind.String;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (n is JsonObject jo) return Resources.As(Resources.Build(jo, null), t);
                var s = (string)n;
                if (!s.StartsWith('#')) return Resources.Load(s, t);
                cx?.refs.Add((s[1..], t, set));
                return null;
            }
            if (t == typeof(string)) return text ? (string)n : n.ToJsonString();
            if (t.IsEnum) return text ? Enum.Parse(t, (string)n, true) : Enum.ToObject(t, (long)n);
            if (t.IsPrimitive) return n.Deserialize(t);
            // A Quaternion is read from JSON as Euler angles {x, y, z}, unlike Unity's
            // JsonUtility, which reads its x, y, z and w components.
            if (t == typeof(Quaternion)) return Quaternion.Euler((Vector3)Read(n, typeof(Vector3), null, cx, null));
            if (t.IsArray || ListOf(t) != null)
            {
                var ja = n.AsArray();
                var l = t.IsArray ? Array.CreateInstance(t.GetElementType(), ja.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < ja.Count; i++)
                {
                    int k = i;
                    var v = Read(ja[i], t.GetElementType() ?? ListOf(t), null, cx, x => l[k] = x);
                    if (t.IsArray) l[i] = v; else l.Add(v);
                }
                return l;
            }
            var o = t == typeof(Color) ? Color.black : old ?? Activator.CreateInstance(t, true);
            Fill(o, n.AsObject(), cx);
            return o;
        }

        // Sets the given fields only (a settable public property of that name also works).
        internal static void Fill(object o, JsonObject j, Ctx cx)
        {
            var t = o.GetType();
            foreach (var (k, v) in j)
            {
                var f = Fields(t).FirstOrDefault(x => x.Name == k);
                if (f != null) f.SetValue(o, Read(v, f.FieldType, f.GetValue(o), cx, x => f.SetValue(o, x)));
                else if (t.GetProperty(k) is { CanWrite: true } p) p.SetValue(o, Read(v, p.PropertyType, null, cx, x => p.SetValue(o, x)));
            }
        }

        internal static JsonNode Write(object v)
        {
            if (v is null || v is Object) return null;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return JsonSerializer.SerializeToNode(v, t);
            if (v is IList l)
            {
                var a = new JsonArray();
                foreach (var x in l) a.Add(Write(x));
                return a;
            }
            var o = new JsonObject();
            foreach (var f in Fields(t)) o[f.Name] = Write(f.GetValue(v));
            return o;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = new(), pretty = new() { WriteIndented = true };

        /// <summary>
        /// Write gives null for any Unity object, so ToJson of a MonoBehaviour or ScriptableObject
        /// returns an empty string here, unlike Unity, which writes that object's serialized
        /// fields.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint = false) => Ser.Write(obj)?.ToJsonString(prettyPrint ? pretty : plain) ?? "";
        public static T FromJson<T>(string json) => (T)Ser.Read(JsonNode.Parse(json), typeof(T), null, null, null);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new();
        static readonly Dictionary<string, Type> types = new();
        static readonly Type[] art = { typeof(Sprite), typeof(AudioClip), typeof(Texture2D), typeof(Material), typeof(Avatar), typeof(AnimationClip) };

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            var t = systemTypeInstance;
            bool text = t == typeof(TextAsset);
            var key = (text ? "text:" : "") + path;
            if (!cache.TryGetValue(key, out var o))
            {
                var f = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                var file = new[] { f + ".json", f + ".txt" }.FirstOrDefault(File.Exists);
                // A missing file gives a new empty asset for the types in art and null for the
                // others, unlike Unity, whose Resources.Load returns null for any path it cannot
                // find.
                if (file == null) o = art.Contains(t) ? (Object)Activator.CreateInstance(t) : null;
                else if (text) o = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                else o = Build(JsonNode.Parse(File.ReadAllText(file)).AsObject(), Path.GetFileName(path));
                if (o is null) return null;
                if (file == null) o.name = path;
                cache[key] = o;
            }
            return As(o, t);
        }

        internal static Object As(Object o, Type t) =>
            o is GameObject g && typeof(Component).IsAssignableFrom(t) ? g.GetComponent(t) : t.IsInstanceOfType(o) ? o : null;

        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Engine.SceneObjects(true).OfType<T>().ToArray();

        static Type Find(string name)
        {
            if (types.TryGetValue(name, out var t)) return t;
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            t = asms.Select(a => a.GetType(name)).FirstOrDefault(x => x != null)
                ?? asms.SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                    .FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x))
                ?? throw new InvalidOperationException("Resources: unknown type " + name);
            return types[name] = t;
        }

        // An asset {"type", "fields"} or a prefab {"name", "tag", "active", "components", "children"}.
        internal static Object Build(JsonObject j, string name)
        {
            bool was = Engine.building;
            Engine.building = true;
            try
            {
                if (j["type"] is JsonNode tn)
                {
                    var t = Find((string)tn);
                    var o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
                    o.name = name ?? t.Name;
                    if (j["fields"] is JsonObject fs) Ser.Fill(o, fs, null);
                    return o;
                }
                var cx = new Ser.Ctx();
                var root = Prefab(j, cx, null, name);
                foreach (var (n, rt, set) in cx.refs)
                {
                    var g = Engine.Tree(root).Find(x => x._name == n);
                    set(g is null ? null : rt == typeof(GameObject) ? g : g.GetComponent(rt));
                }
                FillBlanks(root);
                return root;
            }
            finally { Engine.building = was; }
        }

        static GameObject Prefab(JsonObject j, Ser.Ctx cx, Transform parent, string name)
        {
            var g = new GameObject((string)j["name"] ?? name ?? "GameObject") { _active = (bool?)j["active"] ?? true };
            if (j["tag"] is JsonNode tag) g.tag = (string)tag;
            if (parent is not null) g.transform.SetParent(parent, false);
            var claimed = new List<Component>();
            foreach (var c in j["components"]?.AsArray() ?? new JsonArray())
            {
                var t = Find((string)c["type"]);
                var comp = g.comps.Find(x => x.GetType() == t && !claimed.Contains(x)) ?? g.AddComponent(t);
                claimed.Add(comp);
                if (c["fields"] is JsonObject fs) Ser.Fill(comp, fs, cx);
            }
            foreach (var ch in j["children"]?.AsArray() ?? new JsonArray()) Prefab(ch.AsObject(), cx, g.transform, null);
            return g;
        }

        // Every unset GameObject or Component field in the hierarchy gets a blank child named after it.
        public static void FillBlanks(GameObject root)
        {
            bool was = Engine.building;
            Engine.building = !root.scene;
            try { Blank(root, 0); }
            finally { Engine.building = was; }
        }

        static void Blank(GameObject root, int depth)
        {
            if (depth >= 3) return;
            foreach (var g in Engine.Tree(root))
                foreach (var c in g.comps.ToArray())
                    foreach (var f in Ser.Fields(c.GetType()))
                    {
                        var t = f.FieldType;
                        if (c.destroyed || !(t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                            || t.IsInstanceOfType(c) || f.GetValue(c) is Object o && o) continue;
                        var k = new GameObject(f.Name);
                        k.transform.SetParent(g.transform, false);
                        f.SetValue(c, t == typeof(GameObject) ? k : t == typeof(Transform) ? k.transform : k.AddComponent(t));
                        Blank(k, depth + 1);
                    }
        }
    }
}
