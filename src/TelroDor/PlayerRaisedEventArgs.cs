/*
 * Event carrying the IsRaies and IsWin flags. Create sets both on an instance from the reference
 * pool, and subscribers match it by the type-hash EventId.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    public class PlayerRaisedEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(PlayerRaisedEventArgs).GetHashCode();

        public override int Id
        {
            get
            {
                return EventId;
            }
        }
        /// <summary>
        /// 是否是升级
        /// </summary>
        public bool IsRaies
        {
            get;
            private set;
        }
        /// <summary>
        /// 是否是宝箱
        /// </summary>
        public bool IsWin
        {
            get;
            private set;
        }
        /// <summary>
        /// IsWin defaults to false, so a one-argument call also clears any IsWin value a reused
        /// instance held.
        /// </summary>
        public static PlayerRaisedEventArgs Create(bool isRaies, bool isWin = false)
        {
            PlayerRaisedEventArgs playerRaisedEventArgs = ReferencePool.Acquire<PlayerRaisedEventArgs>();
            playerRaisedEventArgs.IsRaies = isRaies;
            playerRaisedEventArgs.IsWin = isWin;
            return playerRaisedEventArgs;
        }

        public override void Clear()
        {
        }
    }
}
