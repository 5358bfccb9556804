/*
 * Loads one row of a monster table into read-only stats and exposes the row's three skill columns
 * as a small indexed list. Both ParseDataRow overloads read 29 values in one fixed order. They
 * then call GeneratePropertyArray, which packs Skill1, Skill2 and Skill3 into m_Skill under keys
 * 1, 2 and 3. SkillCount, GetSkill and GetSkillAt read m_Skill, so they work only after a parse
 * has run. Each parse returns true, and bad input shows up as an exception instead.
 */
using GameFramework;
using GameFramework.Resource;
using GameFramework.DataTable;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace TelroDor
{
    /// <summary>
    /// m_Skill is rebuilt at the end of every successful parse, so it tracks the latest Skill1 to
    /// Skill3 values.
    /// </summary>
    public class TBMonsterBase : DataRowBase
    {
        private int m_Id = 0;
        /// <summary>
        /// Null until the first ParseDataRow call completes. After that it holds three pairs: key 1
        /// to Skill1, key 2 to Skill2 and key 3 to Skill3.
        /// </summary>
        private KeyValuePair<int, string>[] m_Skill = null;
        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        public string Name   
        {
            get;
            private set;
        } 
                
        public string Icon   
        {
            get;
            private set;
        } 
                
        public string Prefab   
        {
            get;
            private set;
        } 
                
        public float Size   
        {
            get;
            private set;
        } 
                
        public float Alpha   
        {
            get;
            private set;
        } 
                
        public int Type   
        {
            get;
            private set;
        } 
                
        public int Level   
        {
            get;
            private set;
        } 
                
        public float Xp   
        {
            get;
            private set;
        } 
                
        public string Target   
        {
            get;
            private set;
        } 
                
        public float MaxHP   
        {
            get;
            private set;
        } 
                
        public float BaseDamage   
        {
            get;
            private set;
        } 
                
        public float KnockbackRatio   
        {
            get;
            private set;
        } 
                
        public float MaxKBRatio   
        {
            get;
            private set;
        } 
                
        public float DeathKBRatio   
        {
            get;
            private set;
        } 
                
        public float MoveSpd   
        {
            get;
            private set;
        } 
                
        public float MaxSpd   
        {
            get;
            private set;
        } 
                
        public float Armor   
        {
            get;
            private set;
        } 
                
        public float ResistDebuff   
        {
            get;
            private set;
        } 
                
        // #穿透 安装*%系数削减攻击力，最低1点。
        public float ResistCold   
        {
            get;
            private set;
        } 
        //# 1减击退。」、击退抗性系数。与此系数相乘
        public float ResistKnockBack   
        {
            get;
            private set;
        } 
        //# 击退上限
        public float KnockBackMax   
        {
            get;
            private set;
        } 
                
        public float ResistKill   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// Read as a float like the other stats, so the cell must hold a number such as 0 or 1, not
        /// text like true.
        /// </summary>
        public float IsFly   
        {
            get;
            private set;
        } 
                
        public float Priority   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// One of three integer columns, with Type and Level; a cell such as 1.5 makes int.Parse
        /// throw rather than round.
        /// </summary>
        public int HpScale   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// Skill1 to Skill3 are also copied into m_Skill. An empty cell becomes an empty-string
        /// entry rather than a missing one, so SkillCount stays 3.
        /// </summary>
        public string Skill1   
        {
            get;
            private set;
        } 
                
        public string Skill2   
        {
            get;
            private set;
        } 
                
        public string Skill3   
        {
            get;
            private set;
        } 
                


        /// <summary>
        /// Cell 0 is skipped, so the row needs at least 30 cells, with Id in cell 1 and Skill3 in
        /// cell 29. Floats use the invariant culture, while Type, Level and HpScale go through
        /// int.Parse. An exception partway leaves the earlier properties overwritten, while m_Skill
        /// still holds the pairs from the previous successful parse, because GeneratePropertyArray
        /// runs only at the end.
        /// </summary>
        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] splitedString = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < splitedString.Length; i++)
            {
                splitedString[i] = splitedString[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            index++;
            m_Id = int.Parse(splitedString[index++]);
            Name = splitedString[index++];
            Icon = splitedString[index++];
            Prefab = splitedString[index++];
            Size = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Alpha = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Type = int.Parse(splitedString[index++]);
            Level = int.Parse(splitedString[index++]);
            Xp = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Target = splitedString[index++];
            MaxHP = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            BaseDamage = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            KnockbackRatio = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            MaxKBRatio = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            DeathKBRatio = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            MoveSpd = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            MaxSpd = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Armor = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            ResistDebuff = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            ResistCold = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            ResistKnockBack = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            KnockBackMax = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            ResistKill = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            IsFly = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Priority = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            HpScale = int.Parse(splitedString[index++]);
            Skill1 = splitedString[index++];
            Skill2 = splitedString[index++];
            Skill3 = splitedString[index++];

            // Must stay after the Skill assignments, because it captures the current Skill1 to
            // Skill3 strings. Run earlier, it would pair the keys with the previous row's values
            // or with nulls.
            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// Reads the same 29 values in the text overload's order, with no leading skipped value.
        /// Type, Level and HpScale go through Read7BitEncodedInt32, the float stats are four bytes
        /// each through ReadSingle, and the text columns are length-prefixed UTF-8 strings. An
        /// early end of the slice throws EndOfStreamException before m_Skill is rebuilt.
        /// </summary>
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    Name = binaryReader.ReadString();
                    Icon = binaryReader.ReadString();
                    Prefab = binaryReader.ReadString();
                    Size = binaryReader.ReadSingle();
                    Alpha = binaryReader.ReadSingle();
                    Type = binaryReader.Read7BitEncodedInt32();
                    Level = binaryReader.Read7BitEncodedInt32();
                    Xp = binaryReader.ReadSingle();
                    Target = binaryReader.ReadString();
                    MaxHP = binaryReader.ReadSingle();
                    BaseDamage = binaryReader.ReadSingle();
                    KnockbackRatio = binaryReader.ReadSingle();
                    MaxKBRatio = binaryReader.ReadSingle();
                    DeathKBRatio = binaryReader.ReadSingle();
                    MoveSpd = binaryReader.ReadSingle();
                    MaxSpd = binaryReader.ReadSingle();
                    Armor = binaryReader.ReadSingle();
                    ResistDebuff = binaryReader.ReadSingle();
                    ResistCold = binaryReader.ReadSingle();
                    ResistKnockBack = binaryReader.ReadSingle();
                    KnockBackMax = binaryReader.ReadSingle();
                    ResistKill = binaryReader.ReadSingle();
                    IsFly = binaryReader.ReadSingle();
                    Priority = binaryReader.ReadSingle();
                    HpScale = binaryReader.Read7BitEncodedInt32();
                    Skill1 = binaryReader.ReadString();
                    Skill2 = binaryReader.ReadString();
                    Skill3 = binaryReader.ReadString();
                }
            }

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// Always 3 after a parse, since m_Skill is built with three pairs. Before any parse,
        /// m_Skill is null and this throws NullReferenceException.
        /// </summary>
        public int SkillCount
        {
            get
            {
                return m_Skill.Length;
            }
        }

        /// <summary>
        /// Looks a skill up by its key, not its position. Keys run from 1 to 3, so GetSkill(1)
        /// returns Skill1, while GetSkill(0) or GetSkill(4) throws GameFrameworkException. A linear
        /// scan is used, which covers the three entries.
        /// </summary>
        public string GetSkill(int id)
        {
            foreach (KeyValuePair<int, string> i in m_Skill)
            {
                if (i.Key == id)
                {
                    return i.Value;
                }
            }

            // Reached only when no key matched; the message carries the requested id.
            throw new GameFrameworkException(Utility.Text.Format("GetSkill with invalid id '{0}'.", id));
        }

        /// <summary>
        /// Zero-based positional access, where index i maps to key i + 1: GetSkillAt(0) returns
        /// Skill1 and GetSkillAt(2) returns Skill3. Indexes below 0 or at least SkillCount throw
        /// GameFrameworkException before the array is touched.
        /// </summary>
        public string GetSkillAt(int index)
        {
            if (index < 0 || index >= m_Skill.Length)
            {
                throw new GameFrameworkException(Utility.Text.Format("GetSkillAt with invalid index '{0}'.", index));
            }

            return m_Skill[index].Value;
        }

        /// <summary>
        /// Assigns a new three-element array on every call, replacing the previous array instead of
        /// editing it in place.
        /// </summary>
        private void GeneratePropertyArray()
        {
            m_Skill = new KeyValuePair<int, string>[]
            {
                new KeyValuePair<int, string>(1, Skill1),
                new KeyValuePair<int, string>(2, Skill2),
                new KeyValuePair<int, string>(3, Skill3),
            };
        }
    }
}
