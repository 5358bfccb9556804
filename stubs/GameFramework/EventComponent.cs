// Stand-in for UnityGameFramework's event component, written for this project: Fire queues, handlers run in the next EventComponent.Update, then the args go back to the reference pool.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;

namespace UnityGameFramework.Runtime
{
    public sealed class EventComponent : GameFrameworkComponent
    {
        private readonly Dictionary<int, List<EventHandler<GameEventArgs>>> m_Handlers = new Dictionary<int, List<EventHandler<GameEventArgs>>>();
        private readonly Queue<KeyValuePair<object, GameEventArgs>> m_Queue = new Queue<KeyValuePair<object, GameEventArgs>>();

        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (handler == null)
            {
                throw new GameFrameworkException("Event handler is invalid.");
            }
            List<EventHandler<GameEventArgs>> handlers;
            if (!m_Handlers.TryGetValue(id, out handlers))
            {
                handlers = new List<EventHandler<GameEventArgs>>();
                m_Handlers.Add(id, handlers);
            }
            // The same handler can be added twice and then runs twice per event, whereas
            // UnityGameFramework's event pool throws on a duplicate handler.
            handlers.Add(handler);
        }

        public void Unsubscribe(int id, EventHandler<GameEventArgs> handler)
        {
            List<EventHandler<GameEventArgs>> handlers;
            if (handler != null && m_Handlers.TryGetValue(id, out handlers))
            {
                // Removing a handler that is not subscribed does nothing here; UnityGameFramework
                // throws instead.
                handlers.Remove(handler);
            }
        }

        public void Fire(object sender, GameEventArgs e)
        {
            if (e == null)
            {
                throw new GameFrameworkException("Event is invalid.");
            }
            m_Queue.Enqueue(new KeyValuePair<object, GameEventArgs>(sender, e));
        }

        /// <summary>
        /// Dispatches until the queue is empty, so events fired by handlers run in the same update.
        /// </summary>
        internal void DispatchQueued()
        {
            while (m_Queue.Count > 0)
            {
                KeyValuePair<object, GameEventArgs> item = m_Queue.Dequeue();
                List<EventHandler<GameEventArgs>> handlers;
                if (m_Handlers.TryGetValue(item.Value.Id, out handlers))
                {
                    foreach (EventHandler<GameEventArgs> handler in handlers.ToArray())
                    {
                        if (handlers.Contains(handler))
                        {
                            handler(item.Key, item.Value);
                        }
                    }
                }
                ReferencePool.Release(item.Value);
            }
        }

        private void Update()
        {
            DispatchQueued();
        }
    }
}
