// Stand-in for Unity's serialization: builds prefabs and config assets from their JSON and copies
// serialized fields when a hierarchy is instantiated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out var type)) return type;
            type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.Name == name && typeof(Object).IsAssignableFrom(t))
                ?? throw new Exception($"No type {name}");
            return types[name] = type;
        }

        /// <summary>Serialized as Unity does: public fields and [SerializeField] ones.</summary>
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        static FieldInfo Field(Type type, string name) => Fields(type).FirstOrDefault(f => f.Name == name)
            ?? throw new Exception($"{type.Name} has no serialized field {name}");

        internal static Object LoadAsset(string json)
        {
            var e = JsonDocument.Parse(json).RootElement;
            if (e.TryGetProperty("type", out var type))
            {
                var asset = (Object)Activator.CreateInstance(FindType(type.GetString()));
                SetFields(asset, e, null);
                return asset;
            }
            var components = new List<(Component, JsonElement)>();
            Engine.makingAsset = true;
            try
            {
                var root = Build(e, null, components);
                foreach (var (c, data) in components) SetFields(c, data, root);
                return root;
            }
            finally { Engine.makingAsset = false; }
        }

        static GameObject Build(JsonElement e, Transform parent, List<(Component, JsonElement)> components)
        {
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject");
            if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
            if (e.TryGetProperty("active", out var active)) go.activeSelf = active.GetBoolean();
            if (e.TryGetProperty("position", out var p)) go.transform.localPosition = (Vector3)Convert(p, typeof(Vector3), null);
            if (e.TryGetProperty("scale", out var s)) go.transform.localScale = (Vector3)Convert(s, typeof(Vector3), null);
            go.transform.SetParent(parent, false);
            if (e.TryGetProperty("components", out var list))
                foreach (var c in list.EnumerateArray())
                    components.Add((go.AddComponent(FindType(c.GetProperty("type").GetString())), c));
            if (e.TryGetProperty("children", out var children))
                foreach (var child in children.EnumerateArray()) Build(child, go.transform, components);
            return go;
        }

        static void SetFields(object target, JsonElement e, GameObject root)
        {
            foreach (var p in e.EnumerateObject())
                if (p.Name != "type")
                {
                    var f = Field(target.GetType(), p.Name);
                    f.SetValue(target, Convert(p.Value, f.FieldType, root));
                }
        }

        static object Convert(JsonElement v, Type t, GameObject root)
        {
            float[] F() => v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
            if (t == typeof(string)) return v.GetString();
            if (t == typeof(int)) return v.GetInt32();
            if (t == typeof(float)) return v.GetSingle();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt32());
            if (t == typeof(LayerMask)) return (LayerMask)v.GetInt32();
            if (t == typeof(Vector3)) { var a = F(); return new Vector3(a[0], a[1], a[2]); }
            if (t == typeof(Vector2)) { var a = F(); return new Vector2(a[0], a[1]); }
            if (t == typeof(Color)) { var a = F(); return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1); }
            if (typeof(Object).IsAssignableFrom(t))
            {
                var path = v.GetString();
                if (path.StartsWith("@")) return Resources.Load(path.Substring(1));
                var go = path == "" ? root : root.transform.Find(path)?.gameObject ?? throw new Exception($"No object {path} in {root.name}");
                return t == typeof(GameObject) ? go : typeof(Transform).IsAssignableFrom(t) ? go.transform : go.GetComponent(t);
            }
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select(x => Convert(x, t.GetElementType(), root)).ToArray();
                var array = Array.CreateInstance(t.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in v.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0], root));
                return list;
            }
            throw new Exception($"Cannot read a {t.Name}");
        }

        /// <summary>Copies serialized fields; references to objects inside the cloned hierarchy
        /// point at the clones.</summary>
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            object Map(object o) => o is Object u && map.TryGetValue(u, out var clone) ? clone : o;
            foreach (var f in Fields(from.GetType()))
            {
                var value = f.GetValue(from);
                if (value is Array array)
                {
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Map(copy.GetValue(i)), i);
                    value = copy;
                }
                else if (value is IList list && value.GetType().IsGenericType)
                {
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Map(item));
                    value = copy;
                }
                // Other reference-typed fields, and lists or arrays nested inside arrays or lists,
                // are shared with the original here, unlike Unity's Instantiate, which gives the
                // clone its own copies of serialized class data.
                f.SetValue(to, Map(value));
            }
        }
    }
}
