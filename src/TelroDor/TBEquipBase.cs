/*
 * Maps one row of an equipment table onto read-only properties from either a text row or a binary
 * row. The two ParseDataRow overloads read fourteen values in one fixed order, with Id first and
 * Baseseection last. Only those two are converted to int; MaxLevel, Rarity, BonusValue and the
 * other columns stay as text for later code to interpret. Each overload ends by calling an empty
 * GeneratePropertyArray and returning true, so bad input shows up only as an exception.
 */
using GameFramework;
using GameFramework.Resource;
using GameFramework.DataTable;
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace TelroDor
{
    public class TBEquipBase : DataRowBase
    {
        private int m_Id = 0;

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
                
        public string Desc   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// Stored as a string even though it reads like a number, so any numeric use needs its own
        /// parse.
        /// </summary>
        public string MaxLevel   
        {
            get;
            private set;
        } 
                
        public string Rarity   
        {
            get;
            private set;
        } 
                
        public string EffectDesign   
        {
            get;
            private set;
        } 
        // 解锁条件
        public string UnlockID   
        {
            get;
            private set;
        } 
                
        public string UnlockDesc   
        {
            get;
            private set;
        } 
                
        // # 被动属性类型
        public string BonusProperty   
        {
            get;
            private set;
        } 
        // # 被动属性数值（浮点数或者整数,加法计算，不有确表达式）
        public string BonusValue   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// RelatedWeapon and EvolveWeapon keep the raw cell text; no lookup of other rows happens
        /// here.
        /// </summary>
        public string RelatedWeapon   
        {
            get;
            private set;
        } 
                
        public string EvolveWeapon   
        {
            get;
            private set;
        } 
                
        public string Icon   
        {
            get;
            private set;
        } 
                
        public int Baseseection   
        {
            get;
            private set;
        } 
                


        /// <summary>
        /// Skips cell 0, so Id is cell 1 and Baseseection is cell 14, and rows with fewer than 15
        /// cells throw IndexOutOfRangeException. Only the Id and Baseseection cells must hold
        /// integers; empty text cells are stored as empty strings.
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
            Desc = splitedString[index++];
            MaxLevel = splitedString[index++];
            Rarity = splitedString[index++];
            EffectDesign = splitedString[index++];
            UnlockID = splitedString[index++];
            UnlockDesc = splitedString[index++];
            BonusProperty = splitedString[index++];
            BonusValue = splitedString[index++];
            RelatedWeapon = splitedString[index++];
            EvolveWeapon = splitedString[index++];
            Icon = splitedString[index++];
            Baseseection = int.Parse(splitedString[index++]);

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// Expects Id, then twelve length-prefixed UTF-8 strings, then Baseseection, with both
        /// integers read through Read7BitEncodedInt32 and nothing skipped at the start. The byte
        /// order must follow the property order exactly.
        /// </summary>
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    Name = binaryReader.ReadString();
                    Desc = binaryReader.ReadString();
                    MaxLevel = binaryReader.ReadString();
                    Rarity = binaryReader.ReadString();
                    EffectDesign = binaryReader.ReadString();
                    UnlockID = binaryReader.ReadString();
                    UnlockDesc = binaryReader.ReadString();
                    BonusProperty = binaryReader.ReadString();
                    BonusValue = binaryReader.ReadString();
                    RelatedWeapon = binaryReader.ReadString();
                    EvolveWeapon = binaryReader.ReadString();
                    Icon = binaryReader.ReadString();
                    Baseseection = binaryReader.Read7BitEncodedInt32();
                }
            }

            GeneratePropertyArray();
            return true;
        }


        /// <summary>
        /// Empty hook called by both overloads after all assignments.
        /// </summary>
        private void GeneratePropertyArray()
        {
        }
    }
}
