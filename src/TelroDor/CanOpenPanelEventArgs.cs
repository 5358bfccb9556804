/*
 * Event carrying one flag, CanMove, which Create sets on a pooled instance. The Id is the type's
 * hash, so handlers registered for EventId receive it.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    public class CanOpenPanelEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(CanOpenPanelEventArgs).GetHashCode();
        public override int Id
        {
            get
            {
                return EventId;
            }
        }
        public bool CanMove
        {
            get;
            private set;
        }
        public static CanOpenPanelEventArgs Create(bool canMove)
        {
            CanOpenPanelEventArgs canOpenPanelEventArgs = ReferencePool.Acquire<CanOpenPanelEventArgs>();
            // CanMove is written on every Create, so a value from an earlier use of the pooled
            // object does not carry over.
            canOpenPanelEventArgs.CanMove = canMove;
            return canOpenPanelEventArgs;
        }

        public override void Clear()
        {
        }
    }
}
