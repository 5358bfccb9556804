/*
 * Rolls and spawns loot for one stage row at a given position. CreateDropItem keeps each loot
 * table whose chance roll passes and asks PickItem for one item per kept table. PickItem makes a
 * weighted random choice over item Rarity. Repeated items are then removed, and each remaining
 * item is spawned from the scene's drop collection at pos. PickItem reads the player's Luck on
 * each call and scales only luck-flagged items. All table and scene access goes through the static
 * GameEntry, and the casts throw unless the current procedure is ProcedureMain.
 */
using System.Collections.Generic;
using System.Globalization;
using GameFramework.DataTable;
using UnityEngine;

namespace TelroDor
{
    public class DropItemFactory
    {
        public static void CreateDropItem(int stageInfo, Vector3 pos)
        {
            // stageInfo is a TBStageInfo row id. Its MobID selects the monster row whose Xp
            // becomes the value of every item dropped here.
            TBStageInfo tBStageInfo = GameEntry.DataTable.GetDataTable<TBStageInfo>().GetDataRow(stageInfo);
            TBMonsterBase monsterBase = GameEntry.DataTable.GetDataTable<TBMonsterBase>().GetDataRow(tBStageInfo.MobID);
            IDataTable<TBLootTable> tBLootTables = GameEntry.DataTable.GetDataTable<TBLootTable>();
            // LootTable and LootChance are parallel '|' lists: chance i decides whether table i is
            // used. LootTable therefore needs at least as many entries as LootChance, or the
            // indexing below throws.
            string[] lootTable = tBStageInfo.LootTable.Split('|');
            string[] lootChance = tBStageInfo.LootChance.Split('|');
            Scene scene = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame().GetScene();
            Player player = scene.GetPlayer();
            List<int> lootTableIds = new List<int>();
            List<Dictionary<int, bool>> lootTableItems = new List<Dictionary<int, bool>>();
            //生成掉落信息（可能掉落列表，概率）
            for (int i = 0; i < lootChance.Length; i++)
            {
                // Random.Range on floats includes both ends, so a chance of 1 always passes and
                // 0.25 passes about a quarter of the time. Each table rolls on its own.
                if (UnityEngine.Random.Range(0f, 1f) <= float.Parse(lootChance[i], CultureInfo.InvariantCulture))
                {
                    lootTableIds.Add(int.Parse(lootTable[i]));
                }
            }
            //获取掉落Item
            for (int i = 0; i < lootTableIds.Count; i++)
            {
                TBLootTable tBLootTable = tBLootTables.GetDataRow(lootTableIds[i]);
                string[] itemsByLuck = tBLootTable.ItemsByLuck.Split('|');
                string[] items = tBLootTable.Items.Split('|');
                // Keys are item ids, and the value marks whether Luck scales that item's weight.
                // An id that appears in both lists, or twice in one, makes Add throw
                // ArgumentException.
                Dictionary<int, bool> lootTableData = new Dictionary<int, bool>();
                if (itemsByLuck != null)
                {
                    for (int j = 0; j < itemsByLuck.Length; j++)
                    {
                        lootTableData.Add(int.Parse(itemsByLuck[j]), true);
                    }
                }

                if (items != null)
                {
                    for (int j = 0; j < items.Length; j++)
                    {
                        lootTableData.Add(int.Parse(items[j]), false);
                    }
                }

                lootTableItems.Add(lootTableData);
            }
            //获取唯一道具
            List<int> resultItem = new List<int>();
            // One item is drawn per passing table. If two tables pick the same id, it is spawned
            // only once.
            for (int i = 0; i < lootTableItems.Count; i++)
            {
                int itemId= PickItem(lootTableItems[i]);
                if (!resultItem.Contains(itemId))
                {
                    resultItem.Add(itemId);
                }
            }
            //生产道具
            for (int i = 0; i < resultItem.Count; i++)
            {
                // The scene's drop collection is indexed by item id. The spawned object gets a
                // DropItem that starts at pos and carries the monster's Xp as its value.
                GameObject obj=scene.GetDropItem()[resultItem[i]].Spawn();
                var dropItem = obj.GetOrAddComponent<DropItem>();
                if (dropItem != null)
                {
                    dropItem.enabled = true;
                    dropItem.Tid = resultItem[i];
                    dropItem.StartPos = pos;
                    dropItem.value = monsterBase.Xp;
                    dropItem.InitData();
                }
                else
                {
                    // When no DropItem component is obtained, the object is handed back to the
                    // same entry through Recycle instead of staying in the scene.
                    scene.GetDropItem()[resultItem[i]].Recycle(obj);
                }
            }
        }
        /// <summary>
        /// Builds a cumulative weight list from item Rarity and picks one id from it; luck-flagged
        /// items are scaled by the player's Luck attribute.
        /// </summary>
        private static int PickItem(Dictionary<int, bool> rewards)
        {
            // Luck is read once per call and multiplies only the weights of luck-flagged items.
            float lucky = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame().GetScene().GetPlayer().GetAttributeFieldValue("Luck");
            var db = GameEntry.DataTable.GetDataTable<TBItemBase>();
            // Each entry's Rarity is a running total, so entry k covers the numbers from the
            // previous total up to, but not including, its own.
            List<DropData> ranges = new List<DropData>();
            foreach (var pair in rewards)
            {
                var reward = db.GetDataRow (pair.Key);
                if (pair.Value)
                {
                    DropData dropData = new DropData();
                    dropData.ID = pair.Key;
                    if (ranges.Count == 0)
                    {
                        // Scaled weights are floored. Rarity 10 with Luck 1.5 gives 15, and with
                        // Luck 0.5 it gives 5.
                        dropData.Rarity = Mathf.FloorToInt(int.Parse(reward.Rarity) * lucky );
                    }
                    else
                    {
                        // Worked example: Rarity values 10, 20 and 30 give running totals of 10,
                        // 30 and 60; a luck item's Rarity is scaled by Lucky first.
                        dropData.Rarity = Mathf.FloorToInt(int.Parse(reward.Rarity) * lucky) + ranges[ranges.Count - 1].Rarity;
                    }
                    ranges.Add(dropData);
                }
                else
                {
                    DropData dropData = new DropData();
                    dropData.ID = pair.Key;
                    if (ranges.Count == 0)
                    {
                        dropData.Rarity = int.Parse(reward.Rarity);
                    }
                    else
                    {
                        dropData.Rarity = int.Parse(reward.Rarity) + ranges[ranges.Count - 1].Rarity;
                    }
                    ranges.Add(dropData);
                }
            }
            int result = 60001;
            // The integer Random.Range excludes its upper bound, so ran falls from 0 up to one
            // below the last total. An empty rewards dictionary makes the index here throw.
            int ran = UnityEngine.Random.Range(0, ranges[ranges.Count - 1].Rarity);
            // With totals 10, 30 and 60: ran 35 stops at i 1 and returns entry 2. Ran 15 stops at
            // i 0 and returns entry 1. Ran 5 never matches, so the entry 0 id set at i 0 is
            // returned.
            for (int i = ranges.Count - 1; i >= 0; i--)
            {
                if (i == 0) result = ranges[i].ID;
                // Scanning down, the first total that ran reaches chooses the entry after it; when
                // ran is below the first total, entry 0 is kept.
                if (ran >= ranges[i].Rarity)
                {
                    int index = i + 1;
                    // The clamp keeps index inside the list if ran ever reaches the last total.
                    if (index >= ranges.Count)
                    {
                        index = ranges.Count - 1;
                        result = ranges[index].ID;
                        break;
                    }
                    else
                    {
                        result = ranges[index].ID;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 掉落数据
        /// </summary>
        class DropData
        {
            /// <summary>
            /// Item id taken from the reward dictionary key.
            /// </summary>
            public int ID;
            /// <summary>
            /// 稀有度
            /// </summary>
            public int Rarity;
        }

    }
}
