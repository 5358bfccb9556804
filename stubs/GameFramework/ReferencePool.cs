// Stand-in for Game Framework's reference pool, written for this project: reusable instances kept per type.
using System;
using System.Collections.Generic;

namespace GameFramework
{
    public interface IReference
    {
        void Clear();
    }

    public static class ReferencePool
    {
        private static readonly Dictionary<Type, Stack<IReference>> s_Pools = new Dictionary<Type, Stack<IReference>>();

        public static T Acquire<T>() where T : class, IReference, new()
        {
            Stack<IReference> pool;
            if (s_Pools.TryGetValue(typeof(T), out pool) && pool.Count > 0)
            {
                return (T)pool.Pop();
            }
            return new T();
        }

        internal static void Release(IReference reference)
        {
            if (reference == null)
            {
                throw new GameFrameworkException("Reference is invalid.");
            }
            Stack<IReference> pool;
            if (!s_Pools.TryGetValue(reference.GetType(), out pool))
            {
                pool = new Stack<IReference>();
                s_Pools.Add(reference.GetType(), pool);
            }
            // A second release of the same object is ignored here, while Game Framework throws
            // when its strict check is on.
            if (pool.Contains(reference))
            {
                return;
            }
            reference.Clear();
            pool.Push(reference);
        }
    }
}
