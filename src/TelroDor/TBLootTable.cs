/*
 * Parses one loot table row into an integer Id and Type plus five text columns, from either a text
 * or a binary row. Both ParseDataRow overloads read Id, Type, ItemsByLuck, Items, Equip, Weapon
 * and PoolEmpty in that order. The text columns are left unparsed. Each overload finishes with an
 * empty GeneratePropertyArray call and a true result.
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
    public class TBLootTable : DataRowBase
    {
        private int m_Id = 0;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        public int Type   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// ItemsByLuck, Items, Equip, Weapon and PoolEmpty each keep the full cell text; no
        /// splitting into lists happens in this class.
        /// </summary>
        public string ItemsByLuck   
        {
            get;
            private set;
        } 
                
        public string Items   
        {
            get;
            private set;
        } 
                
        public string Equip   
        {
            get;
            private set;
        } 
                
        public string Weapon   
        {
            get;
            private set;
        } 
                
        public string PoolEmpty   
        {
            get;
            private set;
        } 
                


        /// <summary>
        /// Needs at least eight cells because cell 0 is skipped. Id and Type are cells 1 and 2 and
        /// must be integers, or int.Parse throws.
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
            Type = int.Parse(splitedString[index++]);
            ItemsByLuck = splitedString[index++];
            Items = splitedString[index++];
            Equip = splitedString[index++];
            this.Weapon = splitedString[index++];
            PoolEmpty = splitedString[index++];

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// The binary form starts directly with Id and Type, followed by five length-prefixed UTF-8
        /// strings.
        /// </summary>
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    Type = binaryReader.Read7BitEncodedInt32();
                    ItemsByLuck = binaryReader.ReadString();
                    Items = binaryReader.ReadString();
                    Equip = binaryReader.ReadString();
                    this.Weapon = binaryReader.ReadString();
                    PoolEmpty = binaryReader.ReadString();
                }
            }

            GeneratePropertyArray();
            return true;
        }


        private void GeneratePropertyArray()
        {
        }
    }
}
