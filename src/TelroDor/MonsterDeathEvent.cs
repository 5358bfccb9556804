/*
 * Signal event with no fields. Create pulls an instance from the reference pool, and subscribers
 * match it through the type-hash EventId.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    public class MonsterDeathEvent: GameEventArgs
    {
        public static readonly int EventId = typeof(MonsterDeathEvent).GetHashCode();

        public MonsterDeathEvent()
        {
        }

        public override int Id
        {
            get
            {
                return EventId;
            }
        }
        public static MonsterDeathEvent Create()
        {
            return ReferencePool.Acquire<MonsterDeathEvent>();
        }

        public override void Clear()
        {
        }
    }
}
