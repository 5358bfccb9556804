/*
 * Event for entering battle that subscribers match by the type-hash EventId. Create takes an
 * instance from the reference pool rather than allocating a new one.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    public class EnterBattleEventArgs: GameEventArgs
    {
        /// <summary>
        /// Computed once from the type's hash when the class is first used. Id returns it so the
        /// event component can route this class.
        /// </summary>
        public static readonly int EventId = typeof(EnterBattleEventArgs).GetHashCode();

        public int RoleID { get; private set; }

        public int SceneID { get; private set; }

        public int DiffId { get; private set; }

        public bool IsStart { get; private set; }

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public static EnterBattleEventArgs Create()
        {
            return ReferencePool.Acquire<EnterBattleEventArgs>();
        }

        public override void Clear()
        {
        }
    }
}
