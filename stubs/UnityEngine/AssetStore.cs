// Stand-in for Unity's asset database (Unity engine), written for this project: prefabs and scenes are JSON files beside the code, art is a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class AssetStore
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly HashSet<string> loading = new HashSet<string>();
        static readonly HashSet<GameObject> templates = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly string[] artExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".spriteatlas", ".asset" };
        static readonly string[] soundExtensions = { ".mp3", ".wav", ".ogg" };
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        class Context
        {
            internal string asset;
            internal readonly List<GameObject> objects = new List<GameObject>();
            internal readonly List<KeyValuePair<object, JObject>> entries = new List<KeyValuePair<object, JObject>>();
        }

        internal static void Clear()
        {
            cache.Clear();
            templates.Clear();
        }

        internal static bool IsTemplate(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parentTransform)
            {
                if (templates.Contains(t.gameObject))
                {
                    return true;
                }
            }
            return false;
        }

        static string Root
        {
            get
            {
                if (Engine.AssetRoot == null)
                {
                    Engine.AssetRoot = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory);
                }
                return Engine.AssetRoot ?? "";
            }
        }

        // Looks upward for the repository's src folder (the one holding Assets/).
        static string FindRoot(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string src = Path.Combine(d.FullName, "src");
                if (Directory.Exists(Path.Combine(src, "Assets")))
                {
                    return src;
                }
            }
            return null;
        }

        static string FileOf(string assetName)
        {
            return Path.Combine(Root, assetName.Replace('\\', '/'));
        }

        static string Extension(string assetName)
        {
            return Path.GetExtension(assetName).ToLowerInvariant();
        }

        internal static bool Exists(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                return false;
            }
            string ext = Extension(assetName);
            if (ext == ".prefab" || ext == ".unity")
            {
                return File.Exists(Path.ChangeExtension(FileOf(assetName), ".json"));
            }
            // Art and sound names count as present with no file on disk, unlike Unity's asset
            // database, which finds only stored assets.
            if (Array.IndexOf(artExtensions, ext) >= 0 || Array.IndexOf(soundExtensions, ext) >= 0)
            {
                return true;
            }
            return File.Exists(FileOf(assetName));
        }

        internal static string LoadText(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                return null;
            }
            string file = FileOf(assetName);
            return File.Exists(file) ? File.ReadAllText(file) : null;
        }

        internal static Object Load(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                return null;
            }
            Object found;
            if (cache.TryGetValue(assetName, out found) && found)
            {
                return found;
            }
            string ext = Extension(assetName);
            string shortName = Path.GetFileNameWithoutExtension(assetName);
            Object result = null;
            if (ext == ".prefab" || ext == ".unity")
            {
                // A prefab or scene is read from the JSON file at its path with the extension
                // changed to .json, not from Unity's own asset format.
                string file = Path.ChangeExtension(FileOf(assetName), ".json");
                // A prefab that refers to itself while it is being built gets null here, as its
                // name is still in loading.
                if (!File.Exists(file) || loading.Contains(assetName))
                {
                    return null;
                }
                loading.Add(assetName);
                try
                {
                    GameObject go = Build(JObject.Parse(File.ReadAllText(file)), assetName);
                    templates.Add(go);
                    result = go;
                }
                finally
                {
                    loading.Remove(assetName);
                }
            }
            else if (Array.IndexOf(artExtensions, ext) >= 0)
            {
                // Any art name gives a blank Texture2D named after the file, whether or not the
                // file exists.
                result = new Texture2D(shortName);
            }
            else if (Array.IndexOf(soundExtensions, ext) >= 0)
            {
                // A sound gives a plain Object named after the file, where Unity gives an
                // AudioClip.
                result = new Object();
                result.name = shortName;
            }
            if (result != null)
            {
                cache[assetName] = result;
            }
            return result;
        }

        static GameObject Build(JObject json, string assetName)
        {
            var ctx = new Context();
            ctx.asset = assetName;
            GameObject root = BuildObject(json, null, ctx);
            foreach (KeyValuePair<object, JObject> entry in ctx.entries)
            {
                ApplyFields(entry.Key, entry.Value, ctx);
            }
            Wire(ctx);
            return root;
        }

        static GameObject BuildObject(JObject json, Transform parent, Context ctx)
        {
            var comps = json["components"] as JArray ?? new JArray();
            bool rect = false;
            foreach (JToken c in comps)
            {
                if ((string)c["type"] == "UnityEngine.RectTransform")
                {
                    rect = true;
                }
            }
            var go = new GameObject((string)json["name"] ?? "GameObject", true, rect);
            ctx.objects.Add(go);
            if (parent != null)
            {
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            if (json["tag"] != null)
            {
                go.tag = (string)json["tag"];
            }
            JToken layer = json["layer"];
            if (layer != null)
            {
                go.layer = layer.Type == JTokenType.Integer ? (int)layer : LayerMask.NameToLayer((string)layer);
                if (go.layer < 0)
                {
                    Error(ctx, "unknown layer " + layer);
                    go.layer = 0;
                }
            }
            if (json["active"] != null)
            {
                go.activeSelfFlag = (bool)json["active"];
            }
            foreach (JToken c in comps)
            {
                var entry = c as JObject;
                string typeName = entry == null ? null : (string)entry["type"];
                if (typeName == "UnityEngine.Transform" || typeName == "UnityEngine.RectTransform")
                {
                    ctx.entries.Add(new KeyValuePair<object, JObject>(go.transform, entry));
                    continue;
                }
                Type t = typeName == null ? null : FindType(typeName);
                if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract)
                {
                    Error(ctx, "unknown component type " + typeName + " on " + go.name);
                    continue;
                }
                var comp = (Component)Activator.CreateInstance(t, true);
                comp.gameObject = go;
                go.components.Add(comp);
                ctx.entries.Add(new KeyValuePair<object, JObject>(comp, entry));
            }
            if (json["children"] is JArray kids)
            {
                foreach (JToken k in kids)
                {
                    BuildObject((JObject)k, go.transform, ctx);
                }
            }
            return go;
        }

        static void ApplyFields(object target, JObject json, Context ctx)
        {
            foreach (JProperty p in json.Properties())
            {
                if (p.Name == "type")
                {
                    continue;
                }
                FieldInfo f = FindField(target.GetType(), p.Name);
                if (f != null)
                {
                    f.SetValue(target, Convert(p.Value, f.FieldType, ctx));
                    continue;
                }
                PropertyInfo prop = target.GetType().GetProperty(p.Name, Members);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(target, Convert(p.Value, prop.PropertyType, ctx));
                    continue;
                }
                Error(ctx, target.GetType().FullName + " has no field " + p.Name);
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
                if (f != null && !f.IsInitOnly && !f.IsLiteral)
                {
                    return f;
                }
            }
            return null;
        }

        static object Convert(JToken tok, Type type, Context ctx)
        {
            if (tok.Type == JTokenType.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return (string)tok;
            }
            if (type.IsEnum)
            {
                return tok.Type == JTokenType.String ? Enum.Parse(type, (string)tok, true) : Enum.ToObject(type, (long)tok);
            }
            if (type.IsPrimitive)
            {
                return tok.ToObject(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Reference((string)tok, type, ctx);
            }
            if (tok is JArray arr)
            {
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(type.GetElementType(), arr.Count);
                    for (int i = 0; i < arr.Count; i++)
                    {
                        a.SetValue(Convert(arr[i], type.GetElementType(), ctx), i);
                    }
                    return a;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (JToken item in arr)
                    {
                        list.Add(Convert(item, type.GetGenericArguments()[0], ctx));
                    }
                    return list;
                }
                if (type == typeof(Quaternion) && arr.Count == 3)
                {
                    return Rotation.ToQuaternion(Rotation.FromEuler(new Vector3((float)arr[0], (float)arr[1], (float)arr[2])));
                }
                var floats = new List<object>();
                foreach (JToken item in arr)
                {
                    floats.Add((float)item);
                }
                if (type == typeof(Color) && floats.Count == 3)
                {
                    floats.Add(1f);
                }
                return Activator.CreateInstance(type, floats.ToArray());
            }
            if (tok is JObject obj)
            {
                object instance = type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
                ApplyFields(instance, obj, ctx);
                return instance;
            }
            return tok.ToObject(type);
        }

        // An asset path loads that asset; a plain name is an object of this asset.
        static Object Reference(string value, Type type, Context ctx)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            Object found = null;
            if (value.Contains("/") && Path.HasExtension(value))
            {
                found = Load(value);
            }
            else
            {
                found = ctx.objects.Find(g => g.name == value);
            }
            Object result = Adapt(found, type);
            if (result == null)
            {
                Error(ctx, "reference " + value + " gives no " + type.Name);
            }
            return result;
        }

        static Object Adapt(Object found, Type type)
        {
            if (found == null)
            {
                return null;
            }
            if (type.IsInstanceOfType(found))
            {
                return found;
            }
            if (found is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            if (type == typeof(Sprite) && found is Texture2D tex)
            {
                // A texture asked for as a Sprite is wrapped in a new Sprite that covers all of
                // it, with a centred pivot.
                return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            return null;
        }

        // The inspector's work: a public GameObject/Component field still empty gets the object of the same name.
        static void Wire(Context ctx)
        {
            foreach (GameObject go in ctx.objects)
            {
                foreach (Component c in go.components)
                {
                    foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    {
                        bool reference = f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType);
                        if (!reference || f.IsInitOnly || f.GetValue(c) != null)
                        {
                            continue;
                        }
                        // A public reference field left empty takes the object whose name equals
                        // the field's name, where Unity leaves an unassigned field null.
                        GameObject named = ctx.objects.Find(g => g.name == f.Name);
                        Object value = Adapt(named, f.FieldType);
                        if (value != null)
                        {
                            f.SetValue(c, value);
                        }
                    }
                }
            }
        }

        static void Error(Context ctx, string message)
        {
            Engine.Log(LogType.Error, "Asset " + ctx.asset + ": " + message);
        }

        internal static Type FindType(string fullName)
        {
            Type t;
            if (types.TryGetValue(fullName, out t))
            {
                return t;
            }
            t = Search(fullName);
            if (t == null)
            {
                LoadReferencedAssemblies();
                t = Search(fullName);
            }
            if (t != null)
            {
                types[fullName] = t;
            }
            return t;
        }

        static Type Search(string fullName)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(fullName, false);
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        // Assemblies load lazily: make sure the game's own are there before giving up on a name.
        static void LoadReferencedAssemblies()
        {
            var seen = new HashSet<string>();
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            foreach (Assembly a in queue)
            {
                seen.Add(a.GetName().Name);
            }
            foreach (string name in new[] { "Game", "Host" })
            {
                if (seen.Add(name))
                {
                    try
                    {
                        queue.Enqueue(Assembly.Load(name));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            while (queue.Count > 0)
            {
                foreach (AssemblyName r in queue.Dequeue().GetReferencedAssemblies())
                {
                    if (r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft") || !seen.Add(r.Name))
                    {
                        continue;
                    }
                    try
                    {
                        queue.Enqueue(Assembly.Load(r));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
