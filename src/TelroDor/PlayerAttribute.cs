/*
 * Holds the player's named stats in a string-keyed dictionary. Each property is a thin wrapper
 * that reads or writes the entry whose key is the property's own name, taken via nameof. A stat
 * that was never set reads as 0. Revive, Reroll and Skip are stored as floats and truncated toward
 * zero when read as int. ToJson serializes the whole dictionary, so only stats that have been set
 * appear in its output.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace TelroDor
{
    public class PlayerAttribute
    {
        /// <summary>
        /// Keys are property names; any string passed to SetValue or GetValue shares the same
        /// dictionary.
        /// </summary>
        private Dictionary<string, float> _fields;
        public float MaxHp
        {
            get { return GetValue(nameof(MaxHp)); }
            set { SetValue(nameof(MaxHp), value); }         // 最大生命值(Health Points)
        }

        public float Recovery
        {
            get { return GetValue(nameof(Recovery)); }
            set { SetValue(nameof(Recovery), value); }         // 恢复    
        }

        public float Armor
        {
            get { return GetValue(nameof(Armor)); }
            set { SetValue(nameof(Armor), value); }         // 护甲(Armor)
        }

        public float MoveSpeed
        {
            get { return GetValue(nameof(MoveSpeed)); }
            set { SetValue(nameof(MoveSpeed), value); }          // 移动速度（Movement speed）
        }

        // 攻击力
        public float Power
        {
            get { return GetValue(nameof(Power)); }
            set { SetValue(nameof(Power), value); }         
        }

        // 范围
        public float Area
        {
            get { return GetValue(nameof(Area)); }
            set { SetValue(nameof(Area), value); }         
        }

        // 弹丸速度(向外发射的东西，如弓箭、剑气的速度)
        public float BulletSpeed
        {
            get { return GetValue(nameof(BulletSpeed)); }
            set { SetValue(nameof(BulletSpeed), value); }         
        }

        // 持续时间
        public float Duration
        {
            get { return GetValue(nameof(Duration)); }
            set { SetValue(nameof(Duration), value); }        
        }

        // Amount（数量）
        public float Amount
        {
            get { return GetValue(nameof(Amount)); }
            set { SetValue(nameof(Amount), value); }         
        }

        // Cooldown(冷却时间)
        public float Cooldown
        {
            get { return GetValue(nameof(Cooldown)); }
            set { SetValue(nameof(Cooldown), value); }         
        }

        // 幸运度  命运、直觉、想象力
        public float Luck
        {
            get { return GetValue(nameof(Luck)); }
            set { SetValue(nameof(Luck), value); }         
        }

        // Growth（成长度、经验值收益）
        public float Growth
        {
            get { return GetValue(nameof(Growth)); }
            set { SetValue(nameof(Growth), value); }         
        }

        // 诅咒值  (怪物生命值、数量、力量、移动速度
        public float Curse
        {
            get { return GetValue(nameof(Curse)); }
            set { SetValue(nameof(Curse), value); }
        }

        // 贪婪度  
        public float Greed
        {
            get { return GetValue(nameof(Greed)); }
            set { SetValue(nameof(Greed), value); }
        }

        // 磁场
        public float Magnitue
        {
            // The key is the property name exactly as spelled, Magnitue, so string lookups of this
            // stat must use that spelling.
            get { return GetValue(nameof(Magnitue)); }
            set { SetValue(nameof(Magnitue), value); }         
        }

        // 复活
        public int Revive
        {
            // The int cast truncates; a stored 1.9 reads as 1.
            get { return (int)GetValue(nameof(Revive)); }
            set { SetValue(nameof(Revive), value); }         
        }

        // 重抽
        public int Reroll
        {
            get { return (int)GetValue(nameof(Reroll)); }
            set { SetValue(nameof(Reroll), value); }         
        }

        // 跳过
        public int Skip
        {
            get { return (int)GetValue(nameof(Skip)); }
            set { SetValue(nameof(Skip), value); }
        }

        /// <summary>
        /// The dictionary starts empty, so every stat reads 0 until it is set.
        /// </summary>
        public PlayerAttribute()
        {
            _fields = new Dictionary<string, float>();
        }

        /// <summary>
        /// Adds a new key or overwrites an existing one; there is no range check.
        /// </summary>
        public void SetValue(string name, float value)
        {
            _fields[name] = value;
        }

        /// <summary>
        /// Missing keys return 0 instead of throwing, which also covers misspelled names.
        /// </summary>
        public float GetValue(string name)
        {
            if (_fields.ContainsKey(name))
                return _fields[name];
            return 0;
        }

        public string ToJson()
        {
            // Produces a flat JSON object mapping each stored stat name to its float value.
            return JsonConvert.SerializeObject(_fields);
        }
    }
}
