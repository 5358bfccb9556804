/*
 * Event with no data that asks for music to close. Create reuses an instance from the reference
 * pool, and subscribers match it on the type-hash EventId rather than on the class.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    public class CloseMusicEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(CloseMusicEventArgs).GetHashCode();
        public override int Id
        {
            get
            {
                return EventId;
            }
        }
        public static CloseMusicEventArgs Create()
        {
            return ReferencePool.Acquire<CloseMusicEventArgs>();
        }

        public override void Clear()
        {
        }
    }
}
