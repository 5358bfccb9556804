using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    /// <summary>
    /// Event with no payload, pooled like the other events.
    /// </summary>
    public class PlayerDeathEventArgs: GameEventArgs
    {
        public static readonly int EventId = typeof(PlayerDeathEventArgs).GetHashCode();

        public PlayerDeathEventArgs()
        {
        }

        public override int Id
        {
            get
            {
                return EventId;
            }
        }
        /// <summary>
        /// The local name refers to monsters, but the instance this returns is a
        /// PlayerDeathEventArgs.
        /// </summary>
        public static PlayerDeathEventArgs Create()
        {
            PlayerDeathEventArgs monsterDeathEvent = ReferencePool.Acquire<PlayerDeathEventArgs>();
            return monsterDeathEvent;
        }

        public override void Clear()
        {
        }
    }
}
