/*
 * Holds one named constant from a constants table as three pieces of text: a key, a type name and
 * a value. Both ParseDataRow overloads read Id, ConstID, ConstType and ConstValue in that order,
 * then call an empty GeneratePropertyArray and return true. ConstValue is never converted here to
 * the type named by ConstType.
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
    public class TBConst : DataRowBase
    {
        private int m_Id = 0;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        //#;常量名称唯一ID，不可重复，代码中调用时让开发洋明确解释字段意义
        public string ConstID   
        {
            get;
            private set;
        } 
        
        //#;常量数据类型（string，int，bool，float）
        public string ConstType   
        {
            get;
            private set;
        } 
        
        //#;常量数据
        public string ConstValue   
        {
            get;
            private set;
        } 
                


        /// <summary>
        /// Column 0 is dropped, so the row needs at least five cells. Only Id is converted, with
        /// int.Parse. The three text cells are stored after trimming, so a cell made only of trim
        /// characters becomes an empty string.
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
            ConstID = splitedString[index++];
            ConstType = splitedString[index++];
            ConstValue = splitedString[index++];

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// A binary row holds Id first, with no skipped value, followed by three length-prefixed
        /// UTF-8 strings.
        /// </summary>
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    ConstID = binaryReader.ReadString();
                    ConstType = binaryReader.ReadString();
                    ConstValue = binaryReader.ReadString();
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
