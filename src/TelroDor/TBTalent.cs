/*
 * Talent table row filled either from a text line or from a binary record. The text parser splits
 * and trims cells, skips the first one and then reads the id, eight string columns and an int by
 * position. The binary parser reads the same fields in the same order, with 7-bit encoded ints and
 * length-prefixed UTF-8 strings. GeneratePropertyArray has nothing to build here, and both parsers
 * call it last.
 */
using System.IO;
using System.Text;
using GameFramework;
using UnityEngine;
using GameFramework.DataTable;
using UnityGameFramework.Runtime;

namespace TelroDor
{
    /// <summary>
    /// 天赋
    /// </summary>
    public class TBTalent : DataRowBase
    {
        /// <summary>
        /// Stays 0 until a parse runs.
        /// </summary>
        private int m_Id = 0;

        public override int Id => m_Id;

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
        /// MaxLevel, BonusValue and Price are kept as text, so a reader that needs numbers must
        /// parse them itself.
        /// </summary>
        public string MaxLevel
        {
            get;
            private set;
        }

        public string BonusProp
        {
            get;
            private set;
        }

        public string BonusValue
        {
            get;
            private set;
        }

        public string Price
        {
            get;
            private set;
        }

        public string Icon
        {
            get;
            private set;
        }

        public string Unlock
        {
            get;
            private set;
        }

        public int Talentseection
        {
            get;
            private set;
        }

        /// <summary>
        /// A line needs at least 11 cells: the skipped first one plus ten fields. A shorter line
        /// throws IndexOutOfRangeException, and a non-numeric id or Talentseection throws
        /// FormatException. Extra cells are ignored.
        /// </summary>
        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            index++;
            m_Id = int.Parse(columnStrings[index++]);
            Name = columnStrings[index++];
            Desc = columnStrings[index++];
            MaxLevel = columnStrings[index++];
            BonusProp = columnStrings[index++];
            BonusValue = columnStrings[index++];
            Price = columnStrings[index++];
            Icon = columnStrings[index++];
            Unlock = columnStrings[index++];
            Talentseection = int.Parse(columnStrings[index++]);

            GeneratePropertyArray();
            return true;
        }

        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            // The stream is limited to this record's bytes, so a truncated record throws
            // EndOfStreamException rather than reading the next row.
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    Name = binaryReader.ReadString();
                    Desc = binaryReader.ReadString();
                    MaxLevel = binaryReader.ReadString();
                    BonusProp = binaryReader.ReadString();
                    BonusValue = binaryReader.ReadString();
                    Price = binaryReader.ReadString();
                    Icon = binaryReader.ReadString();
                    Unlock = binaryReader.ReadString();
                    Talentseection = binaryReader.Read7BitEncodedInt32();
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
