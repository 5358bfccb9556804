/*
 * Event pairing an IsMeet flag with a DropItem. Create stores both on an instance from the
 * reference pool, and routing uses the type-hash EventId.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    public class MeetDropItemEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(MeetDropItemEventArgs).GetHashCode();
        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public bool IsMeet
        {
            get;
            private set;
        }
        public DropItem Item
        {
            get;
            private set;
        }
        public static MeetDropItemEventArgs Create(bool isMeet, DropItem dropItem)
        {
            MeetDropItemEventArgs meetDropItemEventArgs = ReferencePool.Acquire<MeetDropItemEventArgs>();
            meetDropItemEventArgs.IsMeet = isMeet;
            // Only a reference to the DropItem component is kept, so handlers act on the live
            // object in the scene.
            meetDropItemEventArgs.Item = dropItem;
            return meetDropItemEventArgs;
        }

        public override void Clear()
        {
        }
    }
}
