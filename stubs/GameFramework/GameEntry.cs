// Stand-in for UnityGameFramework's GameEntry and component base, written for this project: components register in Awake and are found by type.
using System.Collections.Generic;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public abstract class GameFrameworkComponent : MonoBehaviour
    {
        internal virtual void Awake()
        {
            GameEntry.Register(this);
        }

        internal virtual void OnDestroy()
        {
            GameEntry.Unregister(this);
        }
    }

    public static class GameEntry
    {
        private static readonly List<GameFrameworkComponent> s_Components = new List<GameFrameworkComponent>();

        public static T GetComponent<T>() where T : GameFrameworkComponent
        {
            s_Components.RemoveAll(component => component == null);
            foreach (GameFrameworkComponent component in s_Components)
            {
                // Subclasses of T match too, whereas UnityGameFramework's GameEntry compares the
                // exact type, so a base type finds nothing there.
                T found = component as T;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal static void Register(GameFrameworkComponent component)
        {
            if (!s_Components.Contains(component))
            {
                s_Components.Add(component);
            }
        }

        internal static void Unregister(GameFrameworkComponent component)
        {
            s_Components.Remove(component);
        }
    }
}
