/*
 * Event handing a list of ToolSendMessage entries and an IsOpen flag to subscribers. Create fills
 * both on a pooled instance, and routing uses the type-hash EventId.
 */
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;
using GameFramework.UI;


namespace TelroDor
{
    public class GetWeaponAndEquipEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(GetWeaponAndEquipEventArgs).GetHashCode();
        public override int Id
        {
            get
            {
                return EventId;
            }
        }
        public bool IsOpen
        {
            get;
            private set;
        }

        public List<ToolSendMessage> Tools
        {
            get;
            private set;
        }

        public static GetWeaponAndEquipEventArgs Create(List<ToolSendMessage> tools, bool isOpen = false)
        {
            GetWeaponAndEquipEventArgs getWeaponAndEquipEventArgs = ReferencePool.Acquire<GetWeaponAndEquipEventArgs>();
            // The list is stored by reference, so changes the sender makes after firing are
            // visible to handlers. isOpen defaults to false when omitted.
            getWeaponAndEquipEventArgs.Tools = tools;
            getWeaponAndEquipEventArgs.IsOpen = isOpen;
            return getWeaponAndEquipEventArgs;
        }

        public override void Clear()
        {
        }
    }
}
