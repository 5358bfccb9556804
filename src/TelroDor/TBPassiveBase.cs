/*
 * Reads one row of a passive table into read-only properties from either a text or a binary row.
 * Both ParseDataRow overloads take Id, Desc, AttributeMod, StartLevel, LevelInterval,
 * AttributeNum, MaxNum and Comment in that order. They then call an empty GeneratePropertyArray
 * and return true. Only the numeric columns are converted, and AttributeMod stays as text for
 * callers.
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
    public class TBPassiveBase : DataRowBase
    {
        private int m_Id = 0;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        public string Desc   
        {
            get;
            private set;
        } 
                
        public string AttributeMod   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// StartLevel and LevelInterval are integers, while AttributeNum and MaxNum are floats. No
        /// relation between them, such as AttributeNum not exceeding MaxNum, is checked here.
        /// </summary>
        public int StartLevel   
        {
            get;
            private set;
        } 
                
        public int LevelInterval   
        {
            get;
            private set;
        } 
                
        public float AttributeNum   
        {
            get;
            private set;
        } 
                
        public float MaxNum   
        {
            get;
            private set;
        } 
                
        public string Comment   
        {
            get;
            private set;
        } 
                


        /// <summary>
        /// Skips cell 0, so the eight values come from cells 1 to 8 and the row needs at least nine
        /// cells. Floats parse with the invariant culture, so 0.25 must be written with a dot, and
        /// StartLevel and LevelInterval must be whole numbers.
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
            Desc = splitedString[index++];
            AttributeMod = splitedString[index++];
            StartLevel = int.Parse(splitedString[index++]);
            LevelInterval = int.Parse(splitedString[index++]);
            AttributeNum = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            MaxNum = float.Parse(splitedString[index++], CultureInfo.InvariantCulture);
            Comment = splitedString[index++];

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// Binary layout: Id, two strings, two integers through Read7BitEncodedInt32, two four-byte
        /// floats through ReadSingle, then Comment.
        /// </summary>
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    Desc = binaryReader.ReadString();
                    AttributeMod = binaryReader.ReadString();
                    StartLevel = binaryReader.Read7BitEncodedInt32();
                    LevelInterval = binaryReader.Read7BitEncodedInt32();
                    AttributeNum = binaryReader.ReadSingle();
                    MaxNum = binaryReader.ReadSingle();
                    Comment = binaryReader.ReadString();
                }
            }

            GeneratePropertyArray();
            return true;
        }


        /// <summary>
        /// Empty hook called after both overloads assign their values.
        /// </summary>
        private void GeneratePropertyArray()
        {
        }
    }
}
