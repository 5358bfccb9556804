// Stand-in for UnityEngine.Events (Unity engine): UnityAction and UnityEvent, written for this project from the game's calls. Listeners are kept in a list and called in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public void Invoke()
        {
            // A listener may add or remove listeners while running; the call goes to the ones present now.
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }
}
