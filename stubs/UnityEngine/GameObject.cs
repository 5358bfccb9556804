// Stand-in for UnityEngine's GameObject (Unity engine), written for this project: components, tags, layers, activation and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isTemplate;   // part of a loaded asset or a copy being built: no messages, not in the scene
        Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
            Engine.Register(this);
        }

        internal GameObject(string name, bool template, bool rect)
        {
            isTemplate = template;
            this.name = name;
            _transform = rect ? new RectTransform() : new Transform();
            _transform.gameObject = this;
            components.Add(_transform);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted as a tag and compared as is, here and in CompareTag and
        /// FindGameObjectWithTag. Unity instead reports an error for a tag that is not defined in
        /// the project's tag list.
        /// </summary>
        internal string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored as the layer here, whereas Unity rejects values outside 0 to 31 with
        /// an error.
        /// </summary>
        public int layer { get; set; }

        internal bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfFlag)
                {
                    return false;
                }
                Transform p = _transform.parentTransform;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            activeSelfFlag = value;
            Engine.Refresh(this);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform t)
            {
                // A second Transform is not allowed: a RectTransform takes the place of the plain one.
                ReplaceTransform(t);
                return t;
            }
            c.gameObject = this;
            components.Add(c);
            Engine.Refresh(this);
            return c;
        }

        internal void ReplaceTransform(Transform t)
        {
            Transform old = _transform;
            t.gameObject = this;
            t.CopyLocalFrom(old);
            Transform parent = old.parentTransform;
            if (parent != null)
            {
                int i = parent.children.IndexOf(old);
                parent.children[i] = t;
                t.parentTransform = parent;
            }
            foreach (Transform child in old.children)
            {
                child.parentTransform = t;
                t.children.Add(child);
            }
            old.children.Clear();
            components[components.IndexOf(old)] = t;
            _transform = t;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        internal T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default(T);
            }
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in _transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            if (name.Contains("/"))
            {
                bool rootOnly = name.StartsWith("/");
                string path = name.TrimStart('/');
                int cut = path.IndexOf('/');
                string first = cut < 0 ? path : path.Substring(0, cut);
                string rest = cut < 0 ? null : path.Substring(cut + 1);
                foreach (GameObject go in Engine.objects)
                {
                    if (go.name != first || (rootOnly && go.transform.parentTransform != null))
                    {
                        continue;
                    }
                    Transform t = rest == null ? go.transform : go.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in Engine.objects)
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in Engine.objects)
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
