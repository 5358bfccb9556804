/*
 * Event carrying a gold change. Create takes a pooled instance and fills IsAdd and GoldCount, and
 * handlers find it by the type-hash Id.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    public class AddPlayerGoldEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(AddPlayerGoldEventArgs).GetHashCode();
        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public bool IsAdd
        {
            get;
            private set;
        }
        public int GoldCount { get; private set; }
        public static AddPlayerGoldEventArgs Create(bool isAdd, int goldCount)
        {
            AddPlayerGoldEventArgs addPlayerGoldEventArgs = ReferencePool.Acquire<AddPlayerGoldEventArgs>();
            // Both values are written on each Create. This overwrites whatever a reused pooled
            // instance held, because Clear resets nothing.
            addPlayerGoldEventArgs.IsAdd = isAdd;
            addPlayerGoldEventArgs.GoldCount= goldCount;
            return addPlayerGoldEventArgs;
        }

        public override void Clear()
        {
        }
    }
}
