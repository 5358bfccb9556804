// Stand-in for UnityGameFramework's UI component, UIForm and UIFormLogic, written for this project: groups are child objects, forms are instances of their asset, closed instances are reused.
using System.Collections.Generic;
using System.IO;
using GameFramework;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Has only four of the callbacks, while Game Framework's UIFormLogic also has pause, resume,
    /// cover, reveal, refocus, recycle and depth-change callbacks, which this stub never calls.
    /// </summary>
    public class UIFormLogic : MonoBehaviour
    {
        public UIForm UIForm
        {
            get;
            internal set;
        }

        protected internal virtual void OnInit(object userData)
        {
        }

        protected internal virtual void OnOpen(object userData)
        {
        }

        protected internal virtual void OnClose(bool isShutdown, object userData)
        {
        }

        protected internal virtual void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
        }
    }

    /// <summary>One instance of a form asset; SerialId is the id of its current (or last) opening.</summary>
    public sealed class UIForm
    {
        /// <summary>
        /// A plain object here, not, as in Game Framework, a component on the form's instance, so
        /// GetComponent&lt;UIForm&gt; on the instance finds nothing.
        /// </summary>
        internal UIForm(string assetName, GameObject instance, UIFormLogic logic)
        {
            AssetName = assetName;
            Instance = instance;
            Logic = logic;
        }

        public int SerialId
        {
            get;
            internal set;
        }

        internal string AssetName
        {
            get;
        }

        internal string GroupName
        {
            get;
            set;
        }

        internal GameObject Instance
        {
            get;
        }

        internal UIFormLogic Logic
        {
            get;
        }

        internal bool IsOpen
        {
            get;
            set;
        }
    }

    public sealed class UIComponent : GameFrameworkComponent
    {
        /// <summary>Group names from the launcher asset, bottom first.</summary>
        public string[] UIGroups;

        private readonly List<UIForm> m_OpenForms = new List<UIForm>();
        private readonly List<UIForm> m_AllForms = new List<UIForm>();
        private int m_Serial;

        /// <summary>Open forms in the order they were opened.</summary>
        internal IReadOnlyList<UIForm> OpenForms
        {
            get
            {
                return m_OpenForms;
            }
        }

        public int OpenUIForm(string uiFormAssetName, string uiGroupName)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, false, null);
        }

        public int OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, pauseCoveredUIForm, null);
        }

        public int OpenUIForm(string uiFormAssetName, string uiGroupName, object userData)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, false, userData);
        }

        /// <summary>
        /// Opens synchronously: OnInit and OnOpen have run before this returns, while Game
        /// Framework loads the asset first and calls them on a later frame; pauseCoveredUIForm is
        /// ignored, so covered forms are never paused.
        /// </summary>
        public int OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm, object userData)
        {
            Transform group = GetGroup(uiGroupName);
            if (group == null)
            {
                throw new GameFrameworkException(string.Format("UI group '{0}' does not exist.", uiGroupName));
            }
            int serialId = ++m_Serial;
            UIForm form = m_AllForms.Find(f => !f.IsOpen && f.AssetName == uiFormAssetName && f.Instance != null);
            bool isNew = form == null;
            if (isNew)
            {
                GameObject template = AssetStore.Load(uiFormAssetName) as GameObject;
                if (template == null)
                {
                    throw new GameFrameworkException(string.Format("Can not load UI form '{0}'.", uiFormAssetName));
                }
                GameObject instance = Object.Instantiate(template, group);
                instance.name = Path.GetFileNameWithoutExtension(uiFormAssetName);
                UIFormLogic logic = instance.GetComponent<UIFormLogic>();
                if (logic == null)
                {
                    Object.Destroy(instance);
                    throw new GameFrameworkException(string.Format("UI form '{0}' has no UIFormLogic.", uiFormAssetName));
                }
                form = new UIForm(uiFormAssetName, instance, logic);
                logic.UIForm = form;
                m_AllForms.Add(form);
            }
            else if (form.Instance.transform.parent != group)
            {
                form.Instance.transform.SetParent(group);
            }
            form.SerialId = serialId;
            form.GroupName = uiGroupName;
            form.IsOpen = true;
            m_OpenForms.Add(form);
            form.Instance.transform.SetAsLastSibling();
            if (isNew)
            {
                form.Logic.OnInit(userData);
            }
            form.Instance.SetActive(true);
            form.Logic.OnOpen(userData);
            return serialId;
        }

        /// <summary>Closing a form that is not open does nothing.</summary>
        public void CloseUIForm(int serialId)
        {
            // Game Framework throws here for an unknown serial id; in this stub OnClose also
            // always gets null userData.
            UIForm form = m_OpenForms.Find(f => f.SerialId == serialId);
            if (form == null)
            {
                return;
            }
            m_OpenForms.Remove(form);
            form.IsOpen = false;
            if (form.Instance == null)
            {
                return;
            }
            form.Logic.OnClose(false, null);
            form.Instance.SetActive(false);
        }

        internal Transform GetGroup(string groupName)
        {
            if (UIGroups == null || System.Array.IndexOf(UIGroups, groupName) < 0)
            {
                return null;
            }
            EnsureGroups();
            return transform.Find(groupName);
        }

        private void EnsureGroups()
        {
            for (int i = 0; i < UIGroups.Length; i++)
            {
                Transform group = transform.Find(UIGroups[i]);
                if (group == null)
                {
                    group = new GameObject(UIGroups[i]).transform;
                    group.SetParent(transform);
                }
                group.SetSiblingIndex(i);
            }
        }

        private void Start()
        {
            if (UIGroups != null)
            {
                EnsureGroups();
            }
        }

        private void Update()
        {
            foreach (UIForm form in m_OpenForms.ToArray())
            {
                if (form.IsOpen && form.Instance != null)
                {
                    form.Logic.OnUpdate(Time.deltaTime, Engine.FrameTime);
                }
            }
        }
    }
}
