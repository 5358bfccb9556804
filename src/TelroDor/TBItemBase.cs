/*
 * Turns one row of an item table into read-only properties from either a text row or a binary row.
 * The two ParseDataRow overloads read ten values in the same order, with Id first and Itemseection
 * last. Only those two are converted to int; UseEffect, BonusValue and the rest are kept as text.
 * Each overload ends with an empty GeneratePropertyArray call and returns true.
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
    public class TBItemBase : DataRowBase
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
                
        public string UnlockDesc   
        {
            get;
            private set;
        } 
                
        public string UseEffect   
        {
            get;
            private set;
        } 
                
        // # 消耗道具产生的效果（浮点数或者整数,加法计算，不有确表达式）
        public string BonusValue   
        {
            get;
            private set;
        } 
                
        public string Icon   
        {
            get;
            private set;
        } 
                
        public int Itemseection   
        {
            get;
            private set;
        } 
                


        /// <summary>
        /// Cell 0 is skipped, so the row needs at least 11 cells, and Itemseection comes from cell
        /// 10. A non-integer Id or Itemseection cell throws FormatException and stops parsing
        /// partway, with the earlier properties already overwritten.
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
            Rarity = splitedString[index++];
            EffectDesign = splitedString[index++];
            UnlockDesc = splitedString[index++];
            UseEffect = splitedString[index++];
            // The cell text is kept as is; turning it into a number is left to callers.
            BonusValue = splitedString[index++];
            Icon = splitedString[index++];
            Itemseection = int.Parse(splitedString[index++]);

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// Binary layout: Id, then eight length-prefixed UTF-8 strings, then Itemseection, with
        /// nothing skipped at the start.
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
                    Rarity = binaryReader.ReadString();
                    EffectDesign = binaryReader.ReadString();
                    UnlockDesc = binaryReader.ReadString();
                    UseEffect = binaryReader.ReadString();
                    BonusValue = binaryReader.ReadString();
                    Icon = binaryReader.ReadString();
                    Itemseection = binaryReader.Read7BitEncodedInt32();
                }
            }

            GeneratePropertyArray();
            return true;
        }


        /// <summary>
        /// Empty hook run after both overloads finish assigning.
        /// </summary>
        private void GeneratePropertyArray()
        {
        }
    }
}
