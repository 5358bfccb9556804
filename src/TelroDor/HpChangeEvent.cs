/*
 * Event reporting a hit point change at a world position. Create fills the position, the amount,
 * and the crit, curl and player flags on a pooled instance, and handlers match it by the type-hash
 * EventId. All five properties have public setters, so any holder can change them.
 */
using UnityEngine;
using GameFramework.Event;

namespace TelroDor
{
    public class HpChangeEvent : GameEventArgs
    {

        public static readonly int EventId = typeof(HpChangeEvent).GetHashCode();

        public HpChangeEvent()
        {

        }

        public override int Id
        {
            get
            {
                return EventId;
            }
        }

        public Vector3 WorldPos
        {
            get;
            set;
        }

        public int Damage
        {
            get;
            set;
        }

        public bool IsCirt
        {
            get;
            set;
        }

        public bool IsCurl
        {
            get;
            set;
        }

        public bool IsPlayer { get; set; }

        /// <summary>
        /// Inside Create the parameter IsPlayer hides the property of the same name, so the
        /// assignment below reads the argument. It defaults to false.
        /// </summary>
        public static HpChangeEvent Create(Vector3 pos, int damage, bool isCrit, bool isCurl,bool IsPlayer=false)
        {
            HpChangeEvent hpChange = GameFramework.ReferencePool.Acquire<HpChangeEvent>();
            hpChange.WorldPos = pos;
            hpChange.Damage = damage;
            hpChange.IsCirt = isCrit;
            hpChange.IsCurl = isCurl;
            hpChange.IsPlayer = IsPlayer;
            return hpChange;
        }

        public override void Clear()
        {
            
        }
    }
}
