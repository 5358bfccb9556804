/*
 * Table row types for stage rows and weapon rows, each filled either from a text line or from a
 * binary record. Text parsing splits the line on DataTableExtension's separators, trims each cell,
 * skips the first cell and reads the remaining columns by position. Binary parsing reads the same
 * fields in the same order through a BinaryReader bounded to one record. Both paths end in
 * GeneratePropertyArray, which for weapons packs the three effect strings into a numbered array
 * for GetEffect and GetEffectAt. Column order is the contract between data and code: moving or
 * adding a property means changing both parsers and the data together.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Globalization;
using GameFramework;
using GameFramework.DataTable;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace TelroDor
{
    /// <summary>
    /// Stage row read by DropItemFactory for MobID, LootTable and LootChance. The other columns are
    /// stored exactly as parsed.
    /// </summary>
    public class TBStageInfo : DataRowBase
    {
        /// <summary>
        /// Stays 0 until one of the parse methods has run.
        /// </summary>
        private int m_Id = 0;

        public override int Id => m_Id;

        public string StageID
        {
            get;
            private set;
        }

        public int Start
        {
            get;
            private set;
        }

        public int End
        {
            get;
            private set;
        }

        public string MobDesc
        {
            get;
            private set;
        }

        public int MobID
        {
            get;
            private set;
        }

        public string Target
        {
            get;
            private set;
        }

        public int Interval
        {
            get;
            private set;
        }

        public int Num
        {
            get;
            private set;
        }

        public int MaxNum
        {
            get;
            private set;
        }

        public float Size
        {
            get;
            private set;
        }

        public float Chance
        {
            get;
            private set;
        }

        public int ChanceLuck
        {
            get;
            private set;
        }

        public float RangeMin
        {
            get;
            private set;
        }

        public float RangeMax
        {
            get;
            private set;
        }

        public string Direction
        {
            get;
            private set;
        }

        public int Lifetime
        {
            get;
            private set;
        }

        /// <summary>
        /// '|'-separated loot table ids, matched by position with the entries of LootChance.
        /// </summary>
        public string LootTable
        {
            get;
            private set;
        }

        /// <summary>
        /// '|'-separated chances that DropItemFactory parses with the invariant culture, so
        /// decimals must use a dot. Entry i applies to entry i of LootTable.
        /// </summary>
        public string LootChance
        {
            get;
            private set;
        }

        /// <summary>
        /// Columns are read strictly by position, so a line needs at least 20 cells: the skipped
        /// first one plus 19 fields. A shorter line throws IndexOutOfRangeException, and a
        /// non-numeric int or float cell throws FormatException. Fields are assigned one by one, so
        /// a failure part-way leaves earlier fields already overwritten.
        /// </summary>
        public override bool ParseDataRow(string dataRowString, object userData)
        {
            // The split and trim separators come from DataTableExtension and are shared by every
            // row type here. Changing them changes how each table's text is read.
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // The first text cell is skipped, while the binary record begins directly with the id.
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            StageID = columnStrings[index++];
            Start = int.Parse(columnStrings[index++]);
            End = int.Parse(columnStrings[index++]);
            MobDesc = columnStrings[index++];
            MobID = int.Parse(columnStrings[index++]);
            Target = columnStrings[index++];
            Interval = int.Parse(columnStrings[index++]);
            Num = int.Parse(columnStrings[index++]);
            MaxNum = int.Parse(columnStrings[index++]);
            // Floats use the invariant culture, so a cell like 1.5 parses the same on machines
            // whose locale writes decimals with a comma.
            Size = float.Parse(columnStrings[index++], CultureInfo.InvariantCulture);
            Chance = float.Parse(columnStrings[index++], CultureInfo.InvariantCulture);
            ChanceLuck = int.Parse(columnStrings[index++]);
            RangeMin = float.Parse(columnStrings[index++], CultureInfo.InvariantCulture);
            RangeMax = float.Parse(columnStrings[index++], CultureInfo.InvariantCulture);
            Direction = columnStrings[index++];
            Lifetime = int.Parse(columnStrings[index++]);
            LootTable = columnStrings[index++];
            LootChance = columnStrings[index++];

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// Binary layout: ints are 7-bit encoded, strings are length-prefixed UTF-8 as read by
        /// BinaryReader.ReadString, and floats are 4-byte singles. The field order must match the
        /// text parser.
        /// </summary>
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            // The stream covers only length bytes from startIndex and is read-only. A truncated
            // record therefore throws EndOfStreamException instead of reading into the next row.
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    StageID = binaryReader.ReadString();
                    Start = binaryReader.Read7BitEncodedInt32();
                    End = binaryReader.Read7BitEncodedInt32();
                    MobDesc = binaryReader.ReadString();
                    MobID = binaryReader.Read7BitEncodedInt32();
                    Target = binaryReader.ReadString();
                    Interval = binaryReader.Read7BitEncodedInt32();
                    Num = binaryReader.Read7BitEncodedInt32();
                    MaxNum = binaryReader.Read7BitEncodedInt32();
                    // Size, Chance, RangeMin and RangeMax are singles here and invariant-culture
                    // floats in the text parser. Every other numeric column, ChanceLuck included,
                    // is an int in both parsers.
                    Size = binaryReader.ReadSingle();
                    Chance = binaryReader.ReadSingle();
                    ChanceLuck = binaryReader.Read7BitEncodedInt32();
                    RangeMin = binaryReader.ReadSingle();
                    RangeMax = binaryReader.ReadSingle();
                    Direction = binaryReader.ReadString();
                    Lifetime = binaryReader.Read7BitEncodedInt32();
                    LootTable = binaryReader.ReadString();
                    LootChance = binaryReader.ReadString();
                }
            }

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// Stage rows have no derived data, so this does nothing; both parsers still call it as
        /// their last step.
        /// </summary>
        private void GeneratePropertyArray()
        {
        }
    }
    /// <summary>
    /// 武器
    /// </summary>
    public class TBWeaponBase : DataRowBase
    {
        /// <summary>
        /// Stays 0 until a parse runs.
        /// </summary>
        private int m_Id = 0;
        /// <summary>
        /// Null until GeneratePropertyArray runs at the end of a parse. EffectCount, GetEffect and
        /// GetEffectAt all dereference it, so they must not be called on a row that was never
        /// parsed.
        /// </summary>
        private KeyValuePair<int, string>[] m_Effect = null;
        public override int Id => m_Id;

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

        /// <summary>
        /// 武器进化前需要的武器
        /// </summary>
        public int WeaponNeed
        {
            get;
            private set;
        }

        public int EvolveTo
        {
            get;
            private set;
        }

        /// <summary>
        /// Like most weapon columns after Type, this is kept as raw text, and a reader that needs a
        /// number must parse it itself.
        /// </summary>
        public string MaxLevel
        {
            get;
            private set;
        }

        public int Type
        {
            get;
            private set;
        }

        public string Desc
        {
            get;
            private set;
        }

        public string Target
        {
            get;
            private set;
        }

        public string Rarity
        {
            get;
            private set;
        }

        public string BaseDamage
        {
            get;
            private set;
        }

        public string Area
        {
            get;
            private set;
        }

        public string Speed
        {
            get;
            private set;
        }

        public string Amount
        {
            get;
            private set;
        }

        public string Duration
        {
            get;
            private set;
        }

        public string Penetration
        {
            get;
            private set;
        }

        public string Cooldown
        {
            get;
            private set;
        }

        public string Interval
        {
            get;
            private set;
        }

        public string Delay
        {
            get;
            private set;
        }

        public string Knockback
        {
            get;
            private set;
        }

        public string Chance
        {
            get;
            private set;
        }

        public string PoolLimit
        {
            get;
            private set;
        }

        public string BlockByWalls
        {
            get;
            private set;
        }

        public string IgnorePlayerAttribute
        {
            get;
            private set;
        }

        public string CritRatio
        {
            get;
            private set;
        }

        public string Effect1
        {
            get;
            private set;
        }

        public string Effect2
        {
            get;
            private set;
        }

        public string Effect3
        {
            get;
            private set;
        }

        public int Skillseection
        {
            get;
            private set;
        }

        /// <summary>
        /// Of the 29 fields, only the id, WeaponNeed, EvolveTo, Type and Skillseection are parsed
        /// as ints; the rest are stored as strings. A line therefore needs at least 30 cells,
        /// including the skipped first one, or indexing throws IndexOutOfRangeException. Any cells
        /// beyond those are ignored.
        /// </summary>
        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            Name = columnStrings[index++];
            Icon = columnStrings[index++];
            WeaponNeed = int.Parse(columnStrings[index++]);
            EvolveTo = int.Parse(columnStrings[index++]);
            MaxLevel = columnStrings[index++];
            Type = int.Parse(columnStrings[index++]);
            Desc = columnStrings[index++];
            Target = columnStrings[index++];
            Rarity = columnStrings[index++];
            BaseDamage = columnStrings[index++];
            Area = columnStrings[index++];
            Speed = columnStrings[index++];
            Amount = columnStrings[index++];
            Duration = columnStrings[index++];
            Penetration = columnStrings[index++];
            Cooldown = columnStrings[index++];
            Interval = columnStrings[index++];
            Delay = columnStrings[index++];
            Knockback = columnStrings[index++];
            Chance = columnStrings[index++];
            PoolLimit = columnStrings[index++];
            BlockByWalls = columnStrings[index++];
            IgnorePlayerAttribute = columnStrings[index++];
            CritRatio = columnStrings[index++];
            Effect1 = columnStrings[index++];
            Effect2 = columnStrings[index++];
            Effect3 = columnStrings[index++];
            Skillseection = int.Parse(columnStrings[index++]);

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// Reads the same 29 fields in the same order: the five int columns 7-bit encoded and every
        /// other column as a length-prefixed string. The reader is limited to this record's bytes,
        /// so a short record throws EndOfStreamException.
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
                    WeaponNeed = binaryReader.Read7BitEncodedInt32();
                    EvolveTo = binaryReader.Read7BitEncodedInt32();
                    MaxLevel = binaryReader.ReadString();
                    Type = binaryReader.Read7BitEncodedInt32();
                    Desc = binaryReader.ReadString();
                    Target = binaryReader.ReadString();
                    Rarity = binaryReader.ReadString();
                    BaseDamage = binaryReader.ReadString();
                    Area = binaryReader.ReadString();
                    Speed = binaryReader.ReadString();
                    Amount = binaryReader.ReadString();
                    Duration = binaryReader.ReadString();
                    Penetration = binaryReader.ReadString();
                    Cooldown = binaryReader.ReadString();
                    Interval = binaryReader.ReadString();
                    Delay = binaryReader.ReadString();
                    Knockback = binaryReader.ReadString();
                    Chance = binaryReader.ReadString();
                    PoolLimit = binaryReader.ReadString();
                    BlockByWalls = binaryReader.ReadString();
                    IgnorePlayerAttribute = binaryReader.ReadString();
                    CritRatio = binaryReader.ReadString();
                    Effect1 = binaryReader.ReadString();
                    Effect2 = binaryReader.ReadString();
                    Effect3 = binaryReader.ReadString();
                    Skillseection = binaryReader.Read7BitEncodedInt32();
                }
            }

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// After any parse this is 3, because GeneratePropertyArray always builds three entries.
        /// </summary>
        public int EffectCount
        {
            get
            {
                return m_Effect.Length;
            }
        }

        /// <summary>
        /// Linear search by effect number, for example GetEffect(2) returns Effect2. Only the keys
        /// 1, 2 and 3 exist, and any other id throws GameFrameworkException.
        /// </summary>
        public string GetEffect(int id)
        {
            foreach (KeyValuePair<int, string> i in m_Effect)
            {
                if (i.Key == id)
                {
                    return i.Value;
                }
            }

            throw new GameFrameworkException(Utility.Text.Format("GetEffect with invalid id '{0}'.", id));
        }

        /// <summary>
        /// Zero-based, so GetEffectAt(0) returns Effect1 and index equals effect number minus one.
        /// Anything outside 0 to 2 throws GameFrameworkException.
        /// </summary>
        public string GetEffectAt(int index)
        {
            if (index < 0 || index >= m_Effect.Length)
            {
                throw new GameFrameworkException(Utility.Text.Format("GetEffectAt with invalid index '{0}'.", index));
            }

            return m_Effect[index].Value;
        }

        /// <summary>
        /// Rebuilt after every parse so keys 1, 2 and 3 map to the strings just read. A re-parse
        /// replaces the array rather than editing the old one.
        /// </summary>
        private void GeneratePropertyArray()
        {
            m_Effect = new KeyValuePair<int, string>[] {
                new KeyValuePair<int, string>(1, Effect1),
new KeyValuePair<int, string>(2, Effect2),
new KeyValuePair<int, string>(3, Effect3),
            };
        }
    }

}
