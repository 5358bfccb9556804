// Stand-in for Unity's Instantiate (Unity engine), written for this project: deep copy of a hierarchy with references into it remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Copier
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool hasParent)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source == null && original is Component comp)
            {
                source = comp.gameObject;
            }
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var made = new List<GameObject>();
            GameObject root = CloneTree(source, map, pairs, made);
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map, 0);
            }
            root.name = source.name + "(Clone)";
            if (hasParent)
            {
                root.transform.SetParent(parent, false);
            }
            else if (source.transform.parentTransform != null)
            {
                root.transform.position = source.transform.position;
                root.transform.rotation = source.transform.rotation;
            }
            foreach (GameObject g in made)
            {
                g.isTemplate = false;
                Engine.Register(g);
            }
            Engine.Refresh(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs, List<GameObject> made)
        {
            var go = new GameObject(src.name, true, src.transform is RectTransform);
            made.Add(go);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfFlag = src.activeSelfFlag;
            go.transform.CopyLocalFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                go.components.Add(n);
                if (c is Behaviour b)
                {
                    ((Behaviour)n).enabledFlag = b.enabledFlag;
                }
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map, pairs, made);
                cc.transform.parentTransform = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        // Serialized fields as Unity keeps them: public ones (or [SerializeField]) for game types, all for the stand-ins' own types.
        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (f.DeclaringType.Assembly == typeof(Object).Assembly || f.IsPublic)
            {
                return true;
            }
            foreach (object a in f.GetCustomAttributes(false))
            {
                if (a.GetType().Name == "SerializeField")
                {
                    return true;
                }
            }
            return false;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!Serialized(f))
                    {
                        continue;
                    }
                    bool keep;
                    object v = CopyValue(f.GetValue(src), map, depth, out keep);
                    if (!keep)
                    {
                        f.SetValue(dst, v);
                    }
                }
            }
        }

        // keep = true: Unity would not serialize this value, the fresh object keeps its own.
        static object CopyValue(object v, Dictionary<Object, Object> map, int depth, out bool keep)
        {
            keep = false;
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type vt = v.GetType();
            if (vt.IsPrimitive || vt.IsEnum || v is string || v is decimal)
            {
                return v;
            }
            if (v is Delegate || depth > 10)
            {
                keep = true;
                return null;
            }
            if (vt.IsArray)
            {
                var a = (Array)v;
                Array r = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = CopyValue(a.GetValue(i), map, depth + 1, out keep);
                    if (keep)
                    {
                        return null;
                    }
                    r.SetValue(e, i);
                }
                return r;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)v)
                {
                    object e = CopyValue(item, map, depth + 1, out keep);
                    if (keep)
                    {
                        return null;
                    }
                    list.Add(e);
                }
                return list;
            }
            string ns = vt.Namespace ?? "";
            bool userType = vt.Assembly != typeof(Object).Assembly && !ns.StartsWith("System") && !ns.StartsWith("Microsoft") && !ns.StartsWith("Newtonsoft") && !ns.StartsWith("LitJson");
            if (vt.IsValueType && !userType)
            {
                return v;
            }
            if (!userType || !vt.IsDefined(typeof(SerializableAttribute), false))
            {
                keep = true;
                return null;
            }
            object copy = vt.IsValueType ? RuntimeHelpers.GetUninitializedObject(vt) : CreateInstance(vt);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        static object CreateInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }
}
