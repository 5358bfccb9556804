/*
 * A named-float attribute bag for monsters. Every typed property reads and writes one string key
 * in a single dictionary through GetValue and SetValue, so the properties and direct key access
 * share the same storage. A key is created on its first SetValue, and a key never set reads as 0.
 */
using System.Collections.Generic;

namespace TelroDor
{
    public class MonsterAttribute
    {

        /// <summary>
        /// Keys are the literal strings used by the properties below, and other code can add any
        /// key through SetValue.
        /// </summary>
        private Dictionary<string, float> _fields; //属性，能自动创建集

        public MonsterAttribute()
        {
            _fields = new Dictionary<string, float>();   
        }

        /// <summary>
        /// 等级
        /// </summary>
        public int Level
        {
            // Stored as float; reading casts to int, which truncates toward zero (3.9 becomes 3).
            get { return (int)GetValue("Level"); }
            set { SetValue("Level", value); }
        }

        /// <summary>
        /// 最大生命
        /// </summary>
        public float MaxHp
        {
            // Every float property below follows the same pattern: the value stored under the
            // literal key, or 0 if never set.
            get { return GetValue("MaxHp"); }
            set { SetValue("MaxHp", value); }
        }


        public float MoveSpeed
        {
            get { return GetValue("MoveSpeed"); }
            set { SetValue("MoveSpeed", value); }
        }

        public float MaxMoveSpeed
        {
            get { return GetValue("MaxMoveSpeed"); }
            set { SetValue("MaxMoveSpeed", value); }
        }
        public float Damage
        {
            get { return GetValue("Damage"); }
            set { SetValue("Damage", value); }
        }

        /// <summary>
        /// 怪物护甲
        /// </summary>
        public float Armor
        {
            get { return GetValue("Armor"); }
            set { SetValue("Armor", value); }
        }
 
        /// <summary>
        /// 冰冻抵抗
        /// </summary>
        public float ResistFreeze
        {
            get { return GetValue("ResistFreeze"); }
            set { SetValue("ResistFreeze", value); }
        }

        /// <summary>
        /// 击退抵抗
        /// </summary>
        public float ResistKnockBack
        {
            get { return GetValue("ResistKnockBack"); }
            set { SetValue("ResistKnockBack", value); }
        }
 
        /// <summary>
        /// 减速抵抗
        /// </summary>
        public float ResistDebuff
        {
            get { return GetValue("ResistDebuff"); }
            set { SetValue("ResistDebuff", value); }
        }
       
        /// <summary>
        /// 秒杀抵抗
        /// </summary>
        public float ResistKill
        {
            get { return GetValue("ResistKill"); }
            set { SetValue("ResistKill", value); }
        }
     
        /// <summary>
        /// 是否会飞天
        /// </summary>
        public int isFly
        {
            // Reads and writes the "Power" key, so anything else that sets "Power" changes this
            // value too. Reads are truncated to int.
            get { return (int)GetValue("Power"); }
            set { SetValue("Power", value); }
        }

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void SetValue(string name, float value)
        {
            // Indexer assignment adds a missing key or overwrites an existing one, so setting the
            // same name twice keeps the last value.
            _fields[name] = value;
        }

        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public float GetValue(string name)
        {
            // A missing name yields 0, which the typed properties then report as their value.
            if (_fields.ContainsKey(name))
            {
                return _fields[name];
            }
            return 0;
        }
    }
}
