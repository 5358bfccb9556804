using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Host;
using TelroDor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
    /// <summary>
    /// Issue 5: SelectMapPanel.EnterBtn starts a real battle (jobs 5, 9, 10, 11, 12, 14), and the spawn rules.
    /// </summary>
    public class BattleTests
    {
        private static TelroDor.Scene TheScene
        {
            get { return TheGame.GetScene(); }
        }

        private static List<Monster> Monsters(Func<Monster, bool> which = null)
        {
            return Engine.SceneObjects
                .Where(go => go.activeInHierarchy && go.CompareTag("Monster") && go.GetComponent<LinkMonster>() != null)
                .Select(go => go.GetComponent<LinkMonster>().GetMonster())
                .Where(m => m != null && !m.IsDead && (which == null || which(m)))
                .ToList();
        }

        private static float Distance(Monster m)
        {
            return Vector3.Distance(m.GetRoot().position, Hero.GetRoot().position);
        }

        // Job 5
        [Fact]
        public void Enter_starts_the_battle_on_the_chosen_map_and_difficulty()
        {
            var host = TestGame.Start();
            // An achievement reward has unlocked the second difficulty of the graveyard.
            Global.Instance.AddSceneDifficulities(10002, 1);
            EnterBattle(host, 1, true);

            Assert.Equal(10002, TheScene.SceneId);
            Assert.Equal(1, TheScene.HardIndex);
            Assert.True(TheGame.IsPause);
            Assert.Null(GameHost.FindActive("SelectMapPanel"));

            Do(host, "tap GetToolPanel/NoVideoBtn");
            Do(host, "wait 0.5");
            // Stage row 31 of "s4" (the graveyard's hard design): 4 of monster 10102, HP 15 x MobMaxHP 2.
            var spawned = Monsters(m => m.StageInfoId == 31);
            Assert.Equal(4, spawned.Count);
            Assert.All(spawned, m => Assert.Equal(30f, m.Hp));
            Assert.All(spawned, m => Assert.Equal(8f * 1.6f, m.Damage, 3));
            Assert.Empty(Monsters(m => m.StageInfoId < 31));
        }

        [Fact]
        public void A_comma_decimal_locale_reads_the_same_table_values()
        {
            var culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            CultureInfo.CurrentCulture = comma;
            try
            {
                // The same stage values as above, and the knight's speed 1 - 0.4.
                Enter_starts_the_battle_on_the_chosen_map_and_difficulty();
                Assert.Equal(0.6f, Hero.GetAttributeFieldValue("MoveSpeed"), 3);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        // Job 9
        [Fact]
        public void Loading_bar_closes_when_the_hud_opens_and_the_backdrop_hides()
        {
            var host = TestGame.Start();
            Do(host, "tap OpenGamePanel/StartBtn");
            Do(host, "wait 0.5");
            Do(host, "tap SelectRolePanel/EnterBtn");
            Do(host, "wait 0.5");
            Do(host, "tap SelectMapPanel/EnterBtn");

            var bar = TestGame.Find<Slider>("UILoading/TheSlider");
            Assert.NotNull(bar);
            Assert.True(bar.value < 0.5f);
            Assert.NotNull(GameHost.FindActive("OpenInterfaceBgPanel/Bg"));
            Assert.Null(GameHost.FindActive("UIMain"));

            Do(host, "wait 0.4");
            Assert.NotNull(GameHost.FindActive("UIMain"));
            Assert.NotNull(GameHost.FindActive("UILoading"));

            Do(host, "wait 0.5");
            Assert.Null(GameHost.FindActive("UILoading"));
            Assert.Null(GameHost.FindActive("OpenInterfaceBgPanel/Bg"));
            Assert.Null(GameHost.FindActive("SelectMapPanel"));
            Assert.NotNull(GameHost.FindActive("GetToolPanel"));
            Assert.Contains("world: time 0.0s, player at (0.00, 0.00) hp 120/120", host.Screen());
        }

        // Job 10, no ad ready
        [Fact]
        public void Gear_panel_without_an_ad_asks_for_one_and_no_thanks_resumes_the_battle()
        {
            var host = EnterBattle();
            Do(host, "tap GetToolPanel/VideoBtn");
            Assert.Contains("callJava(LoadRewardAd, 0)", AndroidActivity.Calls);
            Do(host, "wait 1");
            Assert.NotNull(GameHost.FindActive("GetToolPanel"));
            Assert.True(TheGame.IsPause);
            Assert.Equal(0f, TheScene.GameTime);
            Assert.Empty(Monsters());

            Do(host, "tap GetToolPanel/NoVideoBtn");
            Assert.Null(GameHost.FindActive("GetToolPanel"));
            Assert.False(TheGame.IsPause);
            Do(host, "wait 1");
            Assert.True(TheScene.GameTime > 0.9f);
            Assert.NotEmpty(Monsters());
            Assert.Empty(NowGameData.Instance.GetPlayerEquip());
        }

        // Job 10, the ad plays to the end
        [Fact]
        public void Gear_panel_ad_gives_armour_50009_and_resumes_the_battle()
        {
            var host = EnterBattle();
            AndroidActivity.RewardReady = true;
            Do(host, "tap GetToolPanel/VideoBtn");
            Do(host, "wait 0.2");

            Assert.Contains("callJava(ShowRewardVideoAd, 10011)", AndroidActivity.Calls);
            Assert.Null(GameHost.FindActive("GetToolPanel"));
            Assert.False(TheGame.IsPause);
            Assert.Equal(1, NowGameData.Instance.GetPlayerEquip()[50009]);
            Assert.Equal(2f, Hero.GetAttributeFieldValue("Armor"));
            Assert.Equal("Lv1", TestGame.Find<Text>("UIMain/GiftContent/GiftsItem(Clone)#0/Text").text);
            Assert.Equal("Equip_Armor", TestGame.Find<Image>("UIMain/GiftContent/GiftsItem(Clone)#0/Image").sprite.name);
        }

        // Job 11
        [Fact]
        public void Stick_moves_the_hero_at_his_speed_the_tiles_follow_and_the_hud_counts()
        {
            var host = EnterBattle();
            // No whip, so no kill's level-up stops the clock on the long walk.
            Hero.heroWeapons.ReSet();
            Do(host, "tap GetToolPanel/NoVideoBtn");
            Assert.Equal(0.6f, Hero.GetAttributeFieldValue("MoveSpeed"), 3);

            float t0 = TheScene.GameTime;
            Do(host, "stick 3 4");
            Do(host, "wait 1");
            Do(host, "stick 0 0");
            Do(host, "wait 0.5");
            float moved = 0.6f * (TheScene.GameTime - 0.5f - t0);
            Assert.Equal(0.6f * moved, Hero.GetRoot().position.x, 1);
            Assert.Equal(0.8f * moved, Hero.GetRoot().position.y, 1);

            // Past x = 10.24 the column of tiles on the left is moved to the right.
            // Bats that meet him head-on may push him back a little on the way.
            Do(host, "stick 1 0");
            for (int i = 0; i < 60 && Hero.GetRoot().position.x <= 10.24f; i++)
            {
                Do(host, "wait 0.5");
            }
            Do(host, "stick 0 0");
            var x = Hero.GetRoot().position.x;
            Assert.True(x > 10.24f, "hero at " + x);
            var root = GameObject.FindGameObjectWithTag("SceneRoot").transform;
            Assert.Null(root.Find("Map-1_0"));
            Assert.Equal(20.48f, root.Find("Map2_0").localPosition.x, 2);
            Assert.Equal(10.24f, root.Find("Map2_1").localPosition.y, 2);
            Assert.Equal(9, root.childCount);
            Assert.Contains("on ground Map1_0", host.Screen());

            Do(host, "wait 1.1");
            // The clock is copied once a second.
            Assert.Contains(TestGame.Find<Text>("UIMain/Top/GameTimeText").text,
                new[] { TimeUtils.FormatTime(TheScene.GameTime), TimeUtils.FormatTime(TheScene.GameTime - 1f) });
            Assert.Equal(Math.Max(1, NowGameData.Instance.Level).ToString(), TestGame.Find<Text>("UIMain/Top/Level").text);
            Assert.Equal(NowGameData.Instance.KillNum.ToString(), TestGame.Find<Text>("UIMain/Top/KillText").text);
            Assert.Equal(NowGameData.Instance.GoldNum.ToString(), TestGame.Find<Text>("UIMain/Top/GoldText").text);
        }

        /// <summary>
        /// Adds stage-info rows (Id, StageID, Start, End, MobID, Target, Interval, Num, MaxNum, Size, Chance, RangeMin, RangeMax,
        /// Lifetime) to the table, then enters the first map and takes no gear: the battle runs from time 0.
        /// </summary>
        private static GameHost BattleWith(params string[] rows)
        {
            var host = TestGame.Start();
            var table = (GameFramework.DataTable.DataTableBase)TelroDor.GameEntry.DataTable.GetDataTable<TBStageInfo>();
            foreach (var row in rows)
            {
                var c = row.Split(' ');
                var line = string.Join("\t", "", c[0], c[1], c[2], c[3], "test", c[4], c[5], c[6], c[7], c[8], c[9], c[10], "0", c[11], c[12], "", c[13], "1", "1");
                Assert.True(table.ParseData(line));
            }
            EnterBattle(host);
            Do(host, "tap GetToolPanel/NoVideoBtn");
            return host;
        }

        /// <summary>Runs single frames until the row has live monsters (their spawn frame: they have not moved yet).</summary>
        private static List<Monster> WaitForSpawn(GameHost host, int row)
        {
            for (int i = 0; i < 300 && Monsters(m => m.StageInfoId == row).Count == 0; i++)
            {
                Do(host, "wait 0.03");
            }
            return Monsters(m => m.StageInfoId == row);
        }

        // Job 12
        [Fact]
        public void Stage_rows_go_to_their_spawner_by_target_and_the_monsters_chase()
        {
            // Beside the first map's own rows (s1): a swarm, a big chaser, a brazier, a ring two seconds later.
            var host = BattleWith(
                "901 s1 0 1800 10103 2 60000 5 10 1 1 10 11 0",
                "903 s1 0 1800 10104 3 60000 1 1 1.5 1 8 9 0",
                "904 s1 0 1800 10107 9 60000 1 1 1 1 6 7 0",
                "902 s1 2 1800 10105 4 1000 6 6 1 1 5 6 20");
            Do(host, "wait 0.1");

            // Row 1 of s1 (target 1): 2 of monster 10101, 8 to 12 away, chasing at 0.36.
            var chasers = Monsters(m => m.StageInfoId == 1);
            Assert.Equal(2, chasers.Count);
            // Two that spawn on one spot push each other apart.
            Assert.All(chasers, m => Assert.InRange(Distance(m), 7.5f, 12f));
            Assert.All(chasers, m => Assert.Equal(0.36f, m.MoveSpeed, 3));
            var big = Monsters(m => m.StageInfoId == 903).Single();
            Assert.Equal(1.5f, Math.Abs(big.GetRoot().localScale.x), 3);
            var brazier = Monsters(m => m.StageInfoId == 904).Single();
            var swarm = Monsters(m => m.StageInfoId == 901);
            Assert.Equal(5, swarm.Count);

            var d0 = chasers.Select(Distance).ToList();
            var big0 = Distance(big);
            var brazier0 = brazier.GetRoot().position;
            var swarm0 = swarm.Select(m => m.GetRoot().position).ToList();
            Do(host, "wait 1.5");
            // On average: when one pushes the other, one gains what the other loses.
            Assert.InRange(chasers.Select((m, i) => d0[i] - Distance(m)).Average(), 0.44f, 0.64f);
            Assert.InRange(big0 - Distance(big), 0.26f, 0.46f);
            Assert.Equal(brazier0, brazier.GetRoot().position);
            // The swarm keeps one heading, across the hero's place.
            var heading = (swarm[0].GetRoot().position - swarm0[0]).normalized;
            Assert.All(swarm.Select((m, i) => (m.GetRoot().position - swarm0[i]).normalized), h => Assert.True(Vector3.Dot(h, heading) > 0.99f));
            var centre = swarm0.Aggregate(Vector3.zero, (a, b) => a + b) * 0.2f;
            Assert.True(Vector3.Dot(heading, (Hero.GetRoot().position - centre).normalized) > 0.99f);

            // Row 902 (target 4) at 2 s: a ring of 6 of monster 10105 (Monster2's pool), 5 from the hero, 60 degrees apart.
            var ring = WaitForSpawn(host, 902);
            Assert.Equal(6, ring.Count);
            var hero = Hero.GetRoot().position;
            Assert.All(ring, m => Assert.Equal(5f, Vector3.Distance(m.GetRoot().position, hero), 3));
            var angles = ring.Select(m => Math.Atan2(m.GetRoot().position.y - hero.y, m.GetRoot().position.x - hero.x) * 180 / Math.PI)
                .Select(a => (a + 360) % 360).OrderBy(a => a).ToList();
            Assert.All(angles.Zip(angles.Skip(1), (a, b) => b - a), gap => Assert.Equal(60, gap, 1));
            Do(host, "wait 0.5");
            Assert.All(ring, m => Assert.True(Vector3.Distance(m.GetRoot().position, hero) < 4.95f));
        }

        [Fact]
        public void A_row_spawns_nothing_before_its_start()
        {
            var host = BattleWith("911 s1 3 1800 10101 9 1000 1 10 1 1 6 8 0");
            Do(host, "wait 2.8");
            Assert.Empty(Monsters(m => m.StageInfoId == 911));
            Do(host, "wait 0.4");
            Assert.Single(Monsters(m => m.StageInfoId == 911));
        }

        [Fact]
        public void A_row_stops_spawning_at_its_end()
        {
            var host = BattleWith("912 s1 0 2 10101 9 1000 1 10 1 1 6 8 0");
            Do(host, "wait 3.5");
            int atEnd = Monsters(m => m.StageInfoId == 912).Count;
            Assert.InRange(atEnd, 2, 3);
            Do(host, "wait 3");
            Assert.Equal(atEnd, Monsters(m => m.StageInfoId == 912).Count);
        }

        [Fact]
        public void A_row_with_chance_0_never_spawns()
        {
            var host = BattleWith("913 s1 0 1800 10101 9 1000 3 10 1 0 6 8 0");
            Do(host, "wait 3.5");
            Assert.Empty(Monsters(m => m.StageInfoId == 913));
            Assert.NotEmpty(Monsters(m => m.StageInfoId == 1));
        }

        [Fact]
        public void Max_count_is_checked_before_each_batch()
        {
            // Batches of 2 with at most 3 alive: 2, then 4 (2 < 3 lets a whole batch in), then no more.
            var host = BattleWith("914 s1 0 1800 10101 9 1000 2 3 1 1 6 8 0");
            Do(host, "wait 0.5");
            Assert.Equal(2, Monsters(m => m.StageInfoId == 914).Count);
            Do(host, "wait 1");
            Assert.Equal(4, Monsters(m => m.StageInfoId == 914).Count);
            Do(host, "wait 2");
            Assert.Equal(4, Monsters(m => m.StageInfoId == 914).Count);
        }

        [Fact]
        public void Monsters_spawn_on_a_ring_between_range_min_and_range_max()
        {
            // The radius is a whole number from RangeMin up to (not including) RangeMax: 6 or 7 here.
            var host = BattleWith("915 s1 1 1800 10101 9 1000 12 12 1 1 6.5 8.9 0");
            var spawned = WaitForSpawn(host, 915);
            Assert.Equal(12, spawned.Count);
            var hero = Hero.GetRoot().position;
            Assert.All(spawned, m => Assert.Contains(Math.Round(Vector3.Distance(m.GetRoot().position, hero), 3), new[] { 6.0, 7.0 }));
        }

        [Fact]
        public void A_monster_left_far_behind_is_brought_closer_on_its_own_side()
        {
            // A brazier (target 9 stands still) 10 units out: at the 3 s check it is moved to 7 away, same side.
            var host = BattleWith("916 s1 0 1800 10107 9 60000 1 1 1 1 10 11 0");
            var brazier = WaitForSpawn(host, 916).Single();
            var from = brazier.GetRoot().position - Hero.GetRoot().position;
            Assert.Equal(10f, from.magnitude, 1);
            Do(host, "wait 3.5");
            var to = brazier.GetRoot().position - Hero.GetRoot().position;
            Assert.InRange(to.magnitude, 6.5f, 7.5f);
            Assert.True(Vector3.Dot(from.normalized, to.normalized) > 0.99f);
        }

        // Job 14
        [Fact]
        public void Contact_costs_hp_after_armour_the_bar_follows_and_recovery_heals_each_second()
        {
            var host = TestGame.Start();
            // A bought talent: recovery +0.5 a second.
            Global.Instance.AddPlayerTalent(4, 5);
            EnterBattle(host);
            // No whip, so no kill drops a heart that heals.
            Hero.heroWeapons.ReSet();
            Do(host, "tap GetToolPanel/NoVideoBtn");
            Assert.Equal(0.5f, Hero.GetAttributeFieldValue("Recovery"));
            Assert.Equal(1f, Hero.GetAttributeFieldValue("Armor"));

            var hp = new List<float>();
            for (int i = 0; i < 30 * 50 && (hp.Count == 0 || hp.Min() == 120f || hp.Count < hp.FindIndex(h => h < 120f) + 60); i++)
            {
                Do(host, "wait 0.03");
                hp.Add(Hero.CurHp);
            }
            // Only monster 10101 (damage 5) is out in the first 50 s: each touch costs 5 - 1 armour
            // (-3.5 when the second's recovery lands in the same frame).
            var changes = hp.Zip(hp.Skip(1), (a, b) => b - a).Where(d => d != 0).ToList();
            Assert.Contains(-4f, changes);
            Assert.All(changes.Where(d => d < 0), d => Assert.Contains(d, new[] { -4f, -3.5f }));
            Assert.Contains(0.5f, changes);
            int tick1 = hp.Zip(hp.Skip(1), (a, b) => b - a).ToList().IndexOf(0.5f);
            int tick2 = hp.Zip(hp.Skip(1), (a, b) => b - a).ToList().FindIndex(tick1 + 1, d => d == 0.5f || d == -3.5f);
            if (tick2 > 0)
            {
                Assert.InRange(tick2 - tick1, 29, 31);
            }

            // The bar under the hero shows the HP of 0.2 s ago at most.
            Do(host, "wait 0.03");
            var text = TestGame.Find<Text>("UIHpBar/HpSlider/HpText").text;
            var shown = float.Parse(text.Split(':')[0], CultureInfo.InvariantCulture);
            Assert.Equal("120", text.Split(':')[1]);
            Assert.Contains(shown, hp.Skip(hp.Count - 8));
            Assert.Equal(shown / 120f, TestGame.Find<Slider>("UIHpBar/HpSlider").value, 3);
            var bar = GameHost.FindActive("UIHpBar/HpSlider").GetComponent<RectTransform>().anchoredPosition;
            Assert.Equal(0f, bar.x, 1);
            Assert.Equal(-70f, bar.y, 1);
        }
    }
}
