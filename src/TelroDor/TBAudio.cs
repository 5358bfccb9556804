/*
 * Holds one row of the audio data table (id, name, path and category) and fills it from a text row
 * or a binary row. Both readers take the fields by position in the same order.
 */
using System.IO;
using System.Text;
using UnityGameFramework.Runtime;

namespace TelroDor
{
    /// <summary>
    /// 音频表。
    /// </summary>
    public class TBAudio : DataRowBase
    {
        /// <summary>
        /// Backs Id and is set only by ParseDataRow.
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
        /// 音频名称
        /// </summary>
        public string AudioName
        {
            get;
            private set;
        }

        /// <summary>
        /// 音频路径，枚举对应路径如下：
        /// 背景音乐：Asset/Group/AudioResource/Music/
        /// 音效：Asset/Group/AudioResource/SFX/
        /// 声音：Asset/Group/AudioResource/Sound/
        /// 
        /// </summary>
        public string AL
        {
            get;
            private set;
        }

        /// <summary>
        /// 音频分类：0：音乐、1：音效、2：声音
        /// </summary>
        public int Category
        {
            get;
            private set;
        }

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] splitedDataRow = dataRowString.Split(DataTableExtension.DataSplitSeparators);
            for (int i = 0; i < splitedDataRow.Length; i++)
            {
                splitedDataRow[i] = splitedDataRow[i].Trim(DataTableExtension.DataTrimSeparators);
            }

            int index = 0;
            // Cell 0 is skipped, so the id comes from cell 1 and Category from cell 4, which means
            // at least five cells are needed.
            index++;
            m_Id = int.Parse(splitedDataRow[index++]);
            AudioName = splitedDataRow[index++];
            AL = splitedDataRow[index++];
            // Category must parse as an integer; int.Parse throws on an empty or non-numeric cell.
            Category = int.Parse(splitedDataRow[index++]);

            GeneratePropertyArray();
            return true;
        }
        
        public override bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            using (MemoryStream memoryStream = new MemoryStream(dataRowBytes, startIndex, length, false))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.UTF8))
                {
                    // Binary rows start directly with the id, with no skipped field, and hold the
                    // same four fields as the text row.
                    m_Id = binaryReader.Read7BitEncodedInt32();
                    AudioName = binaryReader.ReadString();
                    AL = binaryReader.ReadString();
                    Category = binaryReader.Read7BitEncodedInt32();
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
