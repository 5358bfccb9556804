/*
 * Signal event with no data. Create draws an instance from the reference pool, and the type-hash
 * EventId lets subscribers match it.
 */
using GameFramework;
using GameFramework.Event;


namespace TelroDor
{
    public class BombEventsArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(BombEventsArgs).GetHashCode();
        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public static BombEventsArgs Create() 
        {
            return ReferencePool.Acquire<BombEventsArgs>();
        }
        public override void Clear()
        {
        }
    }
}
