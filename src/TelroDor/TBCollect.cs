/*
 * Loads one row of a collection table into read-only properties, either from a delimited text row
 * or from a binary byte slice. Both ParseDataRow overloads assign Id, Name, Icon, TypeString,
 * Type, RequireTarget, RewardType and Describe in that order. They then call an empty
 * GeneratePropertyArray and return true.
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
    /// <summary>
    /// Properties have private setters, so values come only from ParseDataRow.
    /// </summary>
    public class TBCollect : DataRowBase
    {
        private int m_Id = 0;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        //#对应图鉴列表的名称
        public string Name   
        {
            get;
            private set;
        } 
                
        //#对应图鉴列表的图标，沿用之前的名称
        public string Icon   
        {
            get;
            private set;
        } 
        
        //#对应图鉴分类
        public string TypeString   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// Parsed as an integer, while TypeString keeps the raw text of the preceding cell; nothing
        /// here checks that the two agree.
        /// </summary>
        public int Type   
        {
            get;
            private set;
        } 
                
        //#开启条件的游戏存档名称存档名|数值
        public string RequireTarget   
        {
            get;
            private set;
        } 
                
        //#奖励类型1全部每个阶段右侧的固定奖励 2第一名三人独有的奖励 3第二名三人独有的奖励 4第三名三人独有的奖励 5第四名三人独有的奖励 6第五名三人独有的奖励 7第六名三人独有的奖励 8第七名三人独有的奖励 9第八名三人独有的奖励 10第九名三人独有的奖励 11第十名三人独有的奖励
        public int RewardType   
        {
            get;
            private set;
        } 
                
        //#图鉴描述
        public string Describe   
        {
            get;
            private set;
        } 
                


        /// <summary>
        /// Cell 0 is skipped, so Id is cell 1 and Describe is cell 8, and a row with fewer than
        /// nine cells throws IndexOutOfRangeException. A non-integer Id, Type or RewardType cell
        /// throws FormatException from int.Parse.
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
            TypeString = splitedString[index++];
            Type = int.Parse(splitedString[index++]);
            // Stored as the whole trimmed cell text; nothing here splits it into a name and a
            // value or checks its form.
            RequireTarget = splitedString[index++];
            RewardType = int.Parse(splitedString[index++]);
            Describe = splitedString[index++];

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// Reads the same eight values in the same order, with no leading value to skip. Id, Type
        /// and RewardType go through Read7BitEncodedInt32, and the rest are length-prefixed UTF-8
        /// strings.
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
                    TypeString = binaryReader.ReadString();
                    Type = binaryReader.Read7BitEncodedInt32();
                    RequireTarget = binaryReader.ReadString();
                    RewardType = binaryReader.Read7BitEncodedInt32();
                    Describe = binaryReader.ReadString();
                }
            }

            GeneratePropertyArray();
            return true;
        }


        /// <summary>
        /// This row has no derived data; the empty call keeps both overloads ending the same way.
        /// </summary>
        private void GeneratePropertyArray()
        {
        }
    }
}
