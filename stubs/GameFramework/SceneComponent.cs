// Stand-in for UnityGameFramework's scene component and load-scene events, written for this project: a scene asset's root objects are instantiated on a later frame and LoadSceneSuccess is fired.
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Carries no scene name, duration or user data here, and Clear does nothing, while Game
    /// Framework's success event exposes SceneAssetName, Duration and UserData.
    /// </summary>
    public sealed class LoadSceneSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneSuccessEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public override void Clear()
        {
        }
    }

    public sealed class LoadSceneFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneFailureEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public override void Clear()
        {
        }
    }

    /// <summary>
    /// This stub never fires the update and dependency-asset events, while Game Framework fires
    /// them while a scene loads.
    /// </summary>
    public sealed class LoadSceneUpdateEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneUpdateEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public override void Clear()
        {
        }
    }

    public sealed class LoadSceneDependencyAssetEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneDependencyAssetEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public override void Clear()
        {
        }
    }

    public sealed class SceneComponent : GameFrameworkComponent
    {
        private sealed class LoadRequest
        {
            internal string AssetName;
            internal int Frame;
        }

        private readonly List<LoadRequest> m_Loading = new List<LoadRequest>();
        private readonly List<KeyValuePair<string, List<GameObject>>> m_Loaded = new List<KeyValuePair<string, List<GameObject>>>();

        public string[] GetLoadedSceneAssetNames()
        {
            string[] names = new string[m_Loaded.Count];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = m_Loaded[i].Key;
            }
            return names;
        }

        /// <summary>
        /// userData is dropped here and never reaches the fired events, unlike Game Framework,
        /// which passes it on to them.
        /// </summary>
        public void LoadScene(string sceneAssetName, object userData)
        {
            if (string.IsNullOrEmpty(sceneAssetName))
            {
                throw new GameFrameworkException("Scene asset name is invalid.");
            }
            if (m_Loading.Exists(r => r.AssetName == sceneAssetName) || m_Loaded.Exists(s => s.Key == sceneAssetName))
            {
                throw new GameFrameworkException(string.Format("Scene asset '{0}' is being loaded or already loaded.", sceneAssetName));
            }
            m_Loading.Add(new LoadRequest { AssetName = sceneAssetName, Frame = Time.frameCount });
        }

        /// <summary>
        /// Unloading a scene that is not loaded does nothing here and also cancels a pending load,
        /// while Game Framework throws in both cases.
        /// </summary>
        public void UnloadScene(string sceneAssetName)
        {
            m_Loading.RemoveAll(r => r.AssetName == sceneAssetName);
            int index = m_Loaded.FindIndex(s => s.Key == sceneAssetName);
            if (index < 0)
            {
                return;
            }
            foreach (GameObject root in m_Loaded[index].Value)
            {
                if (root != null)
                {
                    Object.Destroy(root);
                }
            }
            m_Loaded.RemoveAt(index);
        }

        private void Update()
        {
            LoadRequest request;
            while ((request = m_Loading.Find(r => r.Frame < Time.frameCount)) != null)
            {
                m_Loading.Remove(request);
                Load(request);
            }
        }

        private void Load(LoadRequest request)
        {
            EventComponent eventComponent = GameEntry.GetComponent<EventComponent>();
            GameObject template = AssetStore.Load(request.AssetName) as GameObject;
            if (template == null)
            {
                LoadSceneFailureEventArgs failure = ReferencePool.Acquire<LoadSceneFailureEventArgs>();
                eventComponent.Fire(this, failure);
                return;
            }

            // The whole scene is copied at once so references between its root objects stay inside
            // the copy; then the root's children become the scene's root objects.
            GameObject copy = Object.Instantiate(template);
            List<GameObject> roots = new List<GameObject>();
            List<Transform> children = new List<Transform>();
            for (int i = 0; i < copy.transform.childCount; i++)
            {
                children.Add(copy.transform.GetChild(i));
            }
            foreach (Transform child in children)
            {
                child.SetParent(null);
                roots.Add(child.gameObject);
            }
            Object.DestroyImmediate(copy);
            m_Loaded.Add(new KeyValuePair<string, List<GameObject>>(request.AssetName, roots));

            LoadSceneSuccessEventArgs success = ReferencePool.Acquire<LoadSceneSuccessEventArgs>();
            eventComponent.Fire(this, success);
        }
    }
}
