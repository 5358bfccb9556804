/*
 * Holds one row of the achievement data table and fills its properties from either a text row or a
 * binary row. The text parser splits the row by the table's separators, trims each cell and reads
 * the cells in a fixed column order. The binary parser reads the same fields in the same order
 * from a slice of a byte array. Fields are read purely by position, so both parsers must stay in
 * step with the layout the table was written in.
 */
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace TelroDor
{
    /// <summary>
    /// 成就表。
    /// </summary>
    public class TBAchievement : DataRowBase
    {
        /// <summary>
        /// Backs Id and is written only by the two ParseDataRow overloads.
        /// </summary>
        private int m_Id;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// Sheet1.Name
        /// </summary>
        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// // SpriteSheet: Icon
        /// </summary>
        public string Icon
        {
            get;
            private set;
        }

        /// <summary>
        /// Sheet1.Type
        /// </summary>
        public string TypeString
        {
            get;
            private set;
        }

        /// <summary>
        /// Sheet1.Type
        /// </summary>
        public int Type
        {
            get;
            private set;
        }

        /// <summary>
        /// Sheet1.RequireTarget
        /// </summary>
        public string RequireTarget
        {
            get;
            private set;
        }

        /// <summary>
        /// Sheet1.RequireNum
        /// </summary>
        public int RequireNum
        {
            get;
            private set;
        }

        /// <summary>
        /// Sheet1.RewardType
        /// </summary>
        public int RewardType
        {
            get;
            private set;
        }

        /// <summary>
        /// Sheet1.RewardID
        /// </summary>
        public string RewardID
        {
            get;
            private set;
        }

        /// <summary>
        /// Sheet1.RewardNum
        /// </summary>
        public int RewardNum
        {
            get;
            private set;
        }

        /// <summary>
        /// Sheet1.TempType
        /// </summary>
        public string TempType
        {
            get;
            private set;
        }

        /// <summary>
        /// Sheet1.TempID
        /// </summary>
        public string TempID
        {
            get;
            private set;
        }

        /// <summary>
        /// Sheet1.Describe
        /// </summary>
        public string Describe
        {
            get;
            private set;
        }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            // Uses the shared separators and trim characters, so every table row is cut the same
            // way.
            string[] splitedDataRow = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < splitedDataRow.Length; i++)
            {
                splitedDataRow[i] = splitedDataRow[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // Cell 0 is skipped, so the id comes from cell 1 and Describe from cell 13. A row with
            // fewer than 14 cells throws IndexOutOfRangeException.
            index++;
            // int.Parse throws FormatException on an empty or non-numeric cell, so every numeric
            // column needs a value in each row.
            m_Id = int.Parse(splitedDataRow[index++]);
            Name = splitedDataRow[index++];
            Icon = splitedDataRow[index++];
            TypeString = splitedDataRow[index++];
            Type = int.Parse(splitedDataRow[index++]);
            RequireTarget = splitedDataRow[index++];
            RequireNum = int.Parse(splitedDataRow[index++]);
            RewardType = int.Parse(splitedDataRow[index++]);
            RewardID = splitedDataRow[index++];
            RewardNum = int.Parse(splitedDataRow[index++]);
            TempType = splitedDataRow[index++];
            TempID = splitedDataRow[index++];
            Describe = splitedDataRow[index++];

            GeneratePropertyArray();
            return true;
        }
        
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            // Reads only length bytes starting at startIndex; the false argument makes the stream
            // read-only.
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    // The binary layout has no skipped leading field and starts with the id as a
                    // 7-bit encoded integer. Strings are read with BinaryReader's length prefix in
                    // UTF-8.
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    Name = binaryReader.ReadString();
                    Icon = binaryReader.ReadString();
                    TypeString = binaryReader.ReadString();
                    Type = binaryReader.Read7BitEncodedInt32();
                    RequireTarget = binaryReader.ReadString();
                    RequireNum = binaryReader.Read7BitEncodedInt32();
                    RewardType = binaryReader.Read7BitEncodedInt32();
                    RewardID = binaryReader.ReadString();
                    RewardNum = binaryReader.Read7BitEncodedInt32();
                    TempType = binaryReader.ReadString();
                    TempID = binaryReader.ReadString();
                    Describe = binaryReader.ReadString();
                }
            }

            // Both parsers return true. Malformed input throws instead of returning false.
            GeneratePropertyArray();
            return true;
        }


        private void GeneratePropertyArray()
        {
        }
    }
}
