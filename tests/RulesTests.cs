/*
 * Exercises three engine services without a battle. TimerManager is checked for delays, repeat
 * counts, pausing and cancelling. SimplePool is checked for lookup by prefab name and reuse of
 * recycled copies, and DataTableComponent for parsing a tab-separated row into TBConst.
 */
using System.Collections.Generic;
using TelroDor;
using UnityEngine;
using UnityGameFramework.Runtime;
using Xunit;

namespace Tests
{
    public class RulesTests
    {
        [Fact]
        public void Timers_fire_after_their_delay_repeat_stop_when_paused_and_cancel()
        {
            // TimerManager is a shared singleton, so it is emptied and unpaused first in case an
            // earlier test left timers or a pause behind.
            var timers = TimerManager.Instance;
            timers.CancelAllTimer();
            timers.RecoverAllTimer();
            var forever = 0;
            var once = 0;
            var cancelled = 0;
            // A repeat count of 0 keeps firing, here once per simulated second, while a count of 1
            // stops after a single call.
            timers.AddTimer(1f, 0, 1f, () => forever++);
            timers.AddTimer(5f, 1, 3f, () => once++);
            int id = 0;
            // The lambda captures id, and id is assigned before the timer first fires, so the
            // callback can cancel its own timer: it runs once.
            id = timers.AddTimer(1f, 0, 0.5f, () => { cancelled++; timers.CancelTimer(id); });

            // Ten updates of 0.5 s add up to 5 s, which gives the repeating 1 s timer five calls.
            for (int i = 0; i < 10; i++)
            {
                timers.Update(0.5f, 0.5f);
            }
            Assert.Equal(5, forever);
            Assert.Equal(1, once);
            Assert.Equal(1, cancelled);

            timers.PauseAllTimer();
            // While paused, the manager ignores the whole 3 s update. After recovering, one more
            // second adds exactly one call, not a burst.
            timers.Update(3f, 3f);
            Assert.Equal(5, forever);
            timers.RecoverAllTimer();
            timers.Update(1f, 1f);
            Assert.Equal(6, forever);
            Assert.Equal(1, once);
            timers.CancelAllTimer();
        }

        [Fact]
        public void Pools_are_found_by_the_prefab_name_that_their_copies_keep()
        {
            Engine.Reset();
            var prefab = new GameObject("Bullet");
            var pool = SimplePool.Instance.CreatePool(prefab, 1, 5, null);
            // A second CreatePool for the same prefab returns the existing pool rather than
            // building another.
            Assert.Same(pool, SimplePool.Instance.CreatePool(prefab, 0, 5, null));

            var copy = pool.Spawn();
            // The spawned copy keeps the plain prefab name, which is what lets GetPool find the
            // pool again from a copy.
            Assert.Equal("Bullet", copy.name);
            Assert.True(copy.activeInHierarchy);
            Assert.Same(pool, SimplePool.Instance.GetPool(copy.name));

            pool.Recycle(copy);
            Assert.False(copy.activeSelf);
            // Recycle deactivates the copy, and the next Spawn hands back that same object.
            Assert.Same(copy, pool.Spawn());
            SimplePool.Instance.ClearAllPool();
        }

        [Fact]
        public void A_table_row_is_parsed_by_its_row_class()
        {
            Engine.Reset();
            var tables = new GameObject("Framework").AddComponent<DataTableComponent>();
            // The header line starts with # and names the columns. The data line begins with an
            // empty cell, and its other cells fill Id, ConstID, ConstType and ConstValue; the
            // quotes around the value are stripped.
            tables.CreateDataTable(typeof(TBConst)).ParseData("#\tId\tConstID\tConstType\tConstValue\n\t3\tWeapons\tint[]\t\"10001|10002\"\n");
            var row = tables.GetDataTable<TBConst>().GetDataRow(3);
            Assert.Equal("10001|10002", row.ConstValue);
            // Rows are looked up by Id, and an Id with no row gives null.
            Assert.Null(tables.GetDataTable<TBConst>().GetDataRow(2));
        }
    }
}
