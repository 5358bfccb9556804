/*
 * Loads one row of a stage table into read-only properties from either a text or a binary row.
 * Every column after Id is kept as a string, including mob and player modifiers such as MobMaxHP,
 * PlayerSpeed and Luck, so any numeric meaning is applied by whoever reads them. Both ParseDataRow
 * overloads read eighteen values in the same order, with Id first and CompleteReward last. They
 * then call an empty GeneratePropertyArray and return true.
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
    public class TBStageBase : DataRowBase
    {
        private int m_Id = 0;

        public override int Id
        {
            get
            {
                return m_Id;
            }
        }
        //#名称 本关名称 #assetsPath 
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
                
        //#地图 地图资源
        public string Map   
        {
            get;
            private set;
        } 
        //#可以不用理会， 应该是我自动创建的数据
        public string LevelDesign   
        {
            get;
            private set;
        } 
        //#关卡描述
        public string Desc   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// MobMaxHP through MaxHP hold the modifier text exactly as the table gives it after
        /// trimming. Because they are strings, an empty cell is accepted here, and any error
        /// appears only when other code converts it.
        /// </summary>
        public string MobMaxHP   
        {
            get;
            private set;
        } 
                
        public string MobDamage   
        {
            get;
            private set;
        } 
                
        public string MobMoveSpd   
        {
            get;
            private set;
        } 
                
        public string MobArmor   
        {
            get;
            private set;
        } 
                
        /// <summary>
        /// Shares its name with TBMonsterBase.ResistKnockBack, but here it is a string rather than
        /// a float, so the two cannot be combined without parsing this one first.
        /// </summary>
        public string ResistKnockBack   
        {
            get;
            private set;
        } 
                
        public string ResistCold   
        {
            get;
            private set;
        } 
                
        public string ResistKill   
        {
            get;
            private set;
        } 
                
        //#关卡玩家移动速度
        public string PlayerSpeed   
        {
            get;
            private set;
        } 
                
        //#关卡玩家幸运
        public string Luck   
        {
            get;
            private set;
        } 
                
        //#关卡玩家生命值
        public string MaxHP   
        {
            get;
            private set;
        } 
                
        public string BGM   
        {
            get;
            private set;
        } 
        //#通关奖励，读取LootTable
        public string CompleteReward   
        {
            get;
            private set;
        } 
                


        /// <summary>
        /// Skips cell 0 and needs at least 19 cells. Only Id goes through int.Parse, so apart from
        /// a short row throwing IndexOutOfRangeException, a non-numeric Id is the only content
        /// error this method can raise.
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
            Map = splitedString[index++];
            LevelDesign = splitedString[index++];
            Desc = splitedString[index++];
            MobMaxHP = splitedString[index++];
            MobDamage = splitedString[index++];
            MobMoveSpd = splitedString[index++];
            MobArmor = splitedString[index++];
            ResistKnockBack = splitedString[index++];
            ResistCold = splitedString[index++];
            ResistKill = splitedString[index++];
            PlayerSpeed = splitedString[index++];
            Luck = splitedString[index++];
            MaxHP = splitedString[index++];
            BGM = splitedString[index++];
            CompleteReward = splitedString[index++];

            GeneratePropertyArray();
            return true;
        }

        /// <summary>
        /// The binary layout is Id through Read7BitEncodedInt32, then seventeen length-prefixed
        /// UTF-8 strings in property order, with no skipped leading value. A string missing at the
        /// end throws EndOfStreamException.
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
                    Map = binaryReader.ReadString();
                    LevelDesign = binaryReader.ReadString();
                    Desc = binaryReader.ReadString();
                    MobMaxHP = binaryReader.ReadString();
                    MobDamage = binaryReader.ReadString();
                    MobMoveSpd = binaryReader.ReadString();
                    MobArmor = binaryReader.ReadString();
                    ResistKnockBack = binaryReader.ReadString();
                    ResistCold = binaryReader.ReadString();
                    ResistKill = binaryReader.ReadString();
                    PlayerSpeed = binaryReader.ReadString();
                    Luck = binaryReader.ReadString();
                    MaxHP = binaryReader.ReadString();
                    BGM = binaryReader.ReadString();
                    CompleteReward = binaryReader.ReadString();
                }
            }

            GeneratePropertyArray();
            return true;
        }


        /// <summary>
        /// Empty hook run at the end of both overloads.
        /// </summary>
        private void GeneratePropertyArray()
        {
        }
    }
}
