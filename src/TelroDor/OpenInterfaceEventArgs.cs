/*
 * Event carrying one IsShow flag. Create sets it on a pooled instance, and handlers registered for
 * the type-hash EventId receive it.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    public class OpenInterfaceEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(OpenInterfaceEventArgs).GetHashCode();
        public override int Id
        {
            get
            {
                return EventId;
            }
        }
        public bool IsShow
        {
            get;
            private set;
        }
        public static OpenInterfaceEventArgs Create(bool isShow)
        {
            OpenInterfaceEventArgs openInterfaceEventArgs = ReferencePool.Acquire<OpenInterfaceEventArgs>();
            // Set on each Create because Clear leaves a pooled object as it was.
            openInterfaceEventArgs.IsShow = isShow;
            return openInterfaceEventArgs;
        }

        public override void Clear()
        {
        }
    }
}
