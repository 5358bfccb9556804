/*
 * Reads one row of a special-item table into read-only properties from either a text or a binary
 * row. Both ParseDataRow overloads read Id, Name, Icon, Damage, Delay, Duration and AddAttribute
 * in that order. They then call an empty GeneratePropertyArray and return true. Damage and Delay
 * are floats, Duration is an integer, and AddAttribute stays as raw text.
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
    public class TBSpecialItemBase : DataRowBase
    {
        private int m_Id = 0;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        //#名称
        public string Name   
        {
            get;
            private set;
        } 
                
        //#图标
        public string Icon   
        {
            get;
            private set;
        } 
                
        //#伤害
        public float Damage   
        {
            get;
            private set;
        } 
                
        //#判定间隔
        public float Delay   
        {
            get;
            private set;
        } 
                
        //#持续时间(帧)
        public int Duration   
        {
            get;
            private set;
        } 
                
        //#附加buff，见比3.5
        public string AddAttribute   
        {
            get;
            private set;
        } 
                


        /// <summary>
        /// Needs at least eight cells, since cell 0 is skipped. Damage and Delay parse with the
        /// invariant culture, and a Duration cell such as 30.5 makes int.Parse throw rather than
        /// round down.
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
            Damage = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Delay = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Duration = int.Parse(splitedString[index++]);
            AddAttribute = splitedString[index++];

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// Binary layout: Id through Read7BitEncodedInt32, two strings, two four-byte floats,
        /// Duration through Read7BitEncodedInt32, then AddAttribute.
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
                    Damage = binaryReader.ReadSingle();
                    Delay = binaryReader.ReadSingle();
                    Duration = binaryReader.Read7BitEncodedInt32();
                    AddAttribute = binaryReader.ReadString();
                }
            }

            GeneratePropertyArray();
            return true;
        }


        /// <summary>
        /// Empty hook; this row has no derived data to build after parsing.
        /// </summary>
        private void GeneratePropertyArray()
        {
        }
    }
}
