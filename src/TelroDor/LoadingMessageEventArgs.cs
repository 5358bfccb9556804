/*
 * Loading-message event with no data. Create returns a pooled instance, and subscribers registered
 * under EventId, the hash of this type, receive it.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    public class LoadingMessageEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadingMessageEventArgs).GetHashCode();
        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public static LoadingMessageEventArgs Create()
        {
            return ReferencePool.Acquire<LoadingMessageEventArgs>();
        }

        public override void Clear()
        {
        }
    }
}
