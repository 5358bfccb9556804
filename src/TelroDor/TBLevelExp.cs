/*
 * Reads one row of a level-experience table, made of an Id and an integer ExpReq, from either a
 * text row or a binary row. Both ParseDataRow overloads then call an empty GeneratePropertyArray
 * and return true.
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
    public class TBLevelExp : DataRowBase
    {
        private int m_Id = 0;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        public int ExpReq   
        {
            get;
            private set;
        } 
                


        /// <summary>
        /// Column 0 is skipped, so Id is cell 1 and ExpReq is cell 2; for example, the cells "",
        /// "5", "120" give Id 5 and ExpReq 120. An ExpReq outside the int range throws
        /// OverflowException, and a missing cell throws IndexOutOfRangeException.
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
            ExpReq = int.Parse(splitedString[index++]);

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// A binary row is two integers read in sequence, Id then ExpReq, with no skipped value.
        /// </summary>
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    ExpReq = binaryReader.Read7BitEncodedInt32();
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
