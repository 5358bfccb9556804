/*
 * Turns one row of a character table into a read-only record, from either a delimited text row or
 * a binary byte slice. Both ParseDataRow overloads fill the same 29 values in the same fixed
 * order: Id, then nine text and integer columns, then fifteen float stats, and finally four
 * integers ending with Price. The text overload splits and trims the row and skips its first cell.
 * The binary overload reads values straight from the slice, with nothing skipped. Each overload
 * then calls GeneratePropertyArray, which is empty here, and returns true, so malformed input
 * surfaces only as an exception from a parse or read call.
 */
using GameFramework;
using GameFramework.Resource;
using GameFramework.DataTable;
using System;
using System.IO;
using System.Text;
using System.Globalization;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace TelroDor
{
    /// <summary>
    /// Every property has a private setter, so once a row is loaded its values change only through
    /// another ParseDataRow call on the same instance.
    /// </summary>
    public class TBCharacterBase : DataRowBase
    {
        /// <summary>
        /// Backing value for Id, which stays 0 until a row has been parsed.
        /// </summary>
        private int m_Id = 0;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        //#char; 角色文件名 #str 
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
                
        public string Name   
        {
            get;
            private set;
        } 
                
        public string Desc   
        {
            get;
            private set;
        } 

        //#解锁方式; （0=初始获得；1=随机(概率获得)；2=解锁一种角色；3=解锁一种武器；4=解锁一种被动；5=解锁关卡；6=获得武器2级以上；7=同时拥有2种被动；8=同时拥有3种被动） 
        public string Unlock   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// Parsed as an integer, unlike the neighbouring Unlock and Passive columns, which are kept
        /// as raw strings for later code to interpret.
        /// </summary>
        public int InitialWeapon   
        {
            get;
            private set;
        } 
                
        public string Passive   
        {
            get;
            private set;
        } 
                
        public string PassiveDesc   
        {
            get;
            private set;
        } 
        //#解锁花费$; 解锁花费的猎币数（与解锁方式相对应，只有7货币才有效）
        public int UnlockGold   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// MaxHP through Magnitude are the fifteen float stats. In text rows they are parsed with
        /// the invariant culture, so a value such as 1.5 must use a dot as the decimal separator
        /// whatever the device locale.
        /// </summary>
        public float MaxHP   
        {
            get;
            private set;
        } 
                
        public float Recover   
        {
            get;
            private set;
        } 
                
        public float Armor   
        {
            get;
            private set;
        } 
                
        public float MoveSpd   
        {
            get;
            private set;
        } 
                
        public float Power   
        {
            get;
            private set;
        } 
                
        public float Area   
        {
            get;
            private set;
        } 
                
        public float BulletSpeed   
        {
            get;
            private set;
        } 
                
        public float Duration   
        {
            get;
            private set;
        } 
                
        public float Amount   
        {
            get;
            private set;
        } 
                
        public float Cooldown   
        {
            get;
            private set;
        } 
                
        public float Luck   
        {
            get;
            private set;
        } 
                
        public float Growth   
        {
            get;
            private set;
        } 
                
        public float Curse   
        {
            get;
            private set;
        } 
                
        public float Greed   
        {
            get;
            private set;
        } 
                
        public float Magnitude   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// Revive, Reroll, Skip and Price are whole numbers; a text cell such as 1.5 makes
        /// int.Parse throw rather than round.
        /// </summary>
        public int Revive   
        {
            get;
            private set;
        } 
                
        public int Reroll   
        {
            get;
            private set;
        } 
                
        public int Skip   
        {
            get;
            private set;
        } 
                
        public int Price   
        {
            get;
            private set;
        } 
                


        /// <summary>
        /// Assigns cells by a running index after splitting and trimming. Cell 0 is skipped, so Id
        /// comes from cell 1 and Price from cell 29. The row needs at least 30 cells or an
        /// IndexOutOfRangeException is thrown; extra cells are ignored. An empty or non-numeric
        /// cell in a numeric column throws FormatException, and the properties assigned before it
        /// keep their new values.
        /// </summary>
        public override bool ParseDataRow(string dataRowString, object userData)
        {
            // An empty row still splits into one empty cell, so it fails at the Id read with
            // IndexOutOfRangeException rather than producing a zero record.
            string[] splitedString = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < splitedString.Length; i++)
            {
                // Trimming in place before any parse keeps padding characters around a number from
                // reaching int.Parse or float.Parse.
                splitedString[i] = splitedString[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // Skips cell 0 without reading it. Every later column offset depends on this single
            // step, and removing it would shift all values by one.
            index++;
            m_Id = int.Parse(splitedString[index++]);
            Icon = splitedString[index++];
            Prefab = splitedString[index++];
            Name = splitedString[index++];
            Desc = splitedString[index++];
            Unlock = splitedString[index++];
            InitialWeapon = int.Parse(splitedString[index++]);
            Passive = splitedString[index++];
            PassiveDesc = splitedString[index++];
            UnlockGold = int.Parse(splitedString[index++]);
            MaxHP = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Recover = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Armor = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            MoveSpd = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Power = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Area = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            BulletSpeed = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Duration = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Amount = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Cooldown = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Luck = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Growth = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Curse = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Greed = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Magnitude = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Revive = int.Parse(splitedString[index++]);
            Reroll = int.Parse(splitedString[index++]);
            Skip = int.Parse(splitedString[index++]);
            Price = int.Parse(splitedString[index++]);

            // Runs after every assignment, so any derived data it built would see the final
            // values.
            GeneratePropertyArray();
            // Reached only when every parse succeeded; failures are reported solely by exceptions
            // thrown earlier.
            return true;
        }

        /// <summary>
        /// Reads the same 29 values, in the same order as the text overload, from the length bytes
        /// that start at startIndex. There is no leading value to skip: the first read is Id.
        /// Strings come from ReadString, which expects a length prefix and UTF-8 bytes, and floats
        /// come from ReadSingle's four bytes. If the slice ends early, a read throws
        /// EndOfStreamException. Adding or reordering a read changes the expected byte layout.
        /// </summary>
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            // The stream covers only the given slice and is opened non-writable, so reads end at
            // startIndex + length instead of running into neighbouring bytes.
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                // Disposing the reader at the end of this block also closes the stream, and the
                // outer using then disposes it again, which MemoryStream tolerates.
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    Icon = binaryReader.ReadString();
                    Prefab = binaryReader.ReadString();
                    Name = binaryReader.ReadString();
                    Desc = binaryReader.ReadString();
                    Unlock = binaryReader.ReadString();
                    InitialWeapon = binaryReader.Read7BitEncodedInt32();
                    Passive = binaryReader.ReadString();
                    PassiveDesc = binaryReader.ReadString();
                    UnlockGold = binaryReader.Read7BitEncodedInt32();
                    MaxHP = binaryReader.ReadSingle();
                    Recover = binaryReader.ReadSingle();
                    Armor = binaryReader.ReadSingle();
                    MoveSpd = binaryReader.ReadSingle();
                    Power = binaryReader.ReadSingle();
                    Area = binaryReader.ReadSingle();
                    BulletSpeed = binaryReader.ReadSingle();
                    Duration = binaryReader.ReadSingle();
                    Amount = binaryReader.ReadSingle();
                    Cooldown = binaryReader.ReadSingle();
                    Luck = binaryReader.ReadSingle();
                    Growth = binaryReader.ReadSingle();
                    Curse = binaryReader.ReadSingle();
                    Greed = binaryReader.ReadSingle();
                    Magnitude = binaryReader.ReadSingle();
                    Revive = binaryReader.Read7BitEncodedInt32();
                    Reroll = binaryReader.Read7BitEncodedInt32();
                    Skip = binaryReader.Read7BitEncodedInt32();
                    Price = binaryReader.Read7BitEncodedInt32();
                }
            }

            GeneratePropertyArray();
            return true;
        }


        /// <summary>
        /// Empty hook run at the end of both overloads. TBMonsterBase uses its method of the same
        /// name to build a skill lookup, but this row has no derived data.
        /// </summary>
        private void GeneratePropertyArray()
        {
        }
    }
}
