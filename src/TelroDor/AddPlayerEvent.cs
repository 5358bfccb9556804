/*
 * Event with no data that is raised through the event system. Its Id is a hash of the type, and
 * Create takes an instance from the reference pool instead of allocating one.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    public class AddPlayerEvent: GameEventArgs
    {
        public static readonly int EventId = typeof(AddPlayerEvent).GetHashCode();

        public AddPlayerEvent()
        {
        }

        public override int Id
        {
            get
            {
                return EventId;
            }
        }
        public static AddPlayerEvent Create()
        {
            return ReferencePool.Acquire<AddPlayerEvent>();
        }

        public override void Clear()
        {
        }
    }
}
