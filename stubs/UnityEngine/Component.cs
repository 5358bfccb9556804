// Stand-in for UnityEngine's Component and Behaviour (Unity engine), written for this project.
namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform
        {
            get { return owner == null ? null : owner.transform; }
        }

        internal override string GetName()
        {
            return owner == null ? base.GetName() : owner.name;
        }

        internal override void SetName(string value)
        {
            if (owner == null)
            {
                base.SetName(value);
            }
            else
            {
                owner.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return owner.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                if (owner != null)
                {
                    Engine.Refresh(owner, false);
                }
            }
        }

        internal bool isActiveAndEnabled
        {
            // This is internal here, unlike Unity, where isActiveAndEnabled is public; it is true
            // only while the behaviour is enabled, its object is active, and neither is destroyed.
            get { return enabledFlag && !destroyed && owner != null && !owner.destroyed && owner.activeInHierarchy; }
        }
    }
}
