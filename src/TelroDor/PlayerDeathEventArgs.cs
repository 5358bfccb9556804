/*
 * Player-death event with no fields. Create takes an instance from the reference pool, which
 * builds new ones through the public parameterless constructor. Handlers match the type-hash
 * EventId.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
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
        public static PlayerDeathEventArgs Create()
        {
            return ReferencePool.Acquire<PlayerDeathEventArgs>();
        }

        public override void Clear()
        {
        }
    }
}
