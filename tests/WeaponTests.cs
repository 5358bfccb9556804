/*
 * Plays real battles through the host and checks weapon behaviour, drops, level-up cards, chests
 * and the HUD test buttons. StartBattle goes from the menu to the gear panel and can dismiss it.
 * Most tests then reshape the hero with SetEquipmentAttribute, the weapon list or the unlocked ids
 * in Global before time runs. RunUntil advances time in 0.1 s waits until a condition holds,
 * clearing chest panels on the way if asked. MonsterHits collects damage to monsters from
 * HpChangeEvent, Drop creates pickups, and Cards reads the offered level-up cards back as ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using TelroDor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
    /// <summary>Weapons, drops, level-up, chest and the HUD test buttons (jobs 13, 15, 16, 17, 22) in a battle started by taps.</summary>
    public class WeaponTests
    {
        // Menu -> role -> map (optionally one difficulty up) -> gear panel; "give up" resumes the battle.
        private static GameHost StartBattle(bool resume = true, bool harder = false)
        {
            var host = Start();
            if (harder)
            {
                // Before entering, one higher difficulty is added for map 10001; EnterBattle then
                // selects it with RightBtn.
                Global.Instance.AddSceneDifficulities(10001, 1);
            }
            EnterBattle(host, harder: harder);
            Assert.NotNull(GameHost.FindActive("GetToolPanel"));
            // Without resume, the gear panel stays up and the battle stays paused, so a test can
            // change the hero first and tap NoVideoBtn itself.
            if (resume)
            {
                host.Run("tap GetToolPanel/NoVideoBtn");
            }
            return host;
        }

        // With takeBoxes, a chest that monsters dropped is taken at once so it does not stop the clock.
        private static bool RunUntil(GameHost host, Func<bool> done, float seconds, bool takeBoxes = false)
        {
            // Checks done before each 0.1 s wait and once more at the end, so a budget of 5
            // seconds allows about 50 waits.
            for (float t = 0; t < seconds; t += 0.1f)
            {
                // An open box panel pauses the battle; tapping LostBtn and then Bg2 takes the
                // chest and closes it.
                if (takeBoxes && GameHost.FindActive("BoxPanel/Bg1/LostBtn") != null)
                {
                    host.Run("tap BoxPanel/Bg1/LostBtn");
                    host.Run("tap BoxPanel/Bg2");
                }
                if (done())
                {
                    return true;
                }
                host.Run("wait 0.1");
            }
            return done();
        }

        // A drop the way the HUD's AddBox makes one: from the scene's pool for that item, then InitData.
        private static DropItem Drop(int tid, Vector3 offset, float value = 1)
        {
            // The scene keeps a pool for each item id, and GetOrAddComponent makes sure the
            // spawned copy carries a DropItem.
            var item = TheGame.GetScene().GetDropItem()[tid].Spawn().GetOrAddComponent<DropItem>();
            item.enabled = true;
            item.Tid = tid;
            // Offsets are measured from the hero. Small ones such as 0.3 lie inside the 0.8 pickup
            // radius checked later in this file.
            item.StartPos = Hero.GetRoot().position + offset;
            item.value = value;
            item.InitData();
            return item;
        }

        private static List<Monster> LiveMonsters()
        {
            // Counts only active objects that carry LinkMonster, and only monsters that exist and
            // are not dead.
            return Engine.SceneObjects.Where(go => go.activeInHierarchy && go.GetComponent<LinkMonster>() != null)
                .Select(go => go.GetComponent<LinkMonster>().GetMonster())
                .Where(m => m != null && !m.IsDead).ToList();
        }

        private static List<int> MonsterHits(List<int> damages = null)
        {
            var list = damages ?? new List<int>();
            // The handler stays subscribed for the rest of the test, so the list keeps filling.
            // Hits on the player and events flagged IsCurl are skipped. Damage is negated, so the
            // positive values asserted later mean the event carries it as a negative change.
            TelroDor.GameEntry.Event.Subscribe(HpChangeEvent.EventId, (s, e) =>
            {
                var hp = (HpChangeEvent)e;
                if (!hp.IsPlayer && !hp.IsCurl)
                {
                    list.Add(-hp.Damage);
                }
            });
            return list;
        }

        private static string Text(string path)
        {
            return TestGame.Find<Text>(path).text;
        }

        // The cards shown, by name, mapped back to weapon / equipment / item ids.
        private static List<int> Cards()
        {
            var weapons = TelroDor.GameEntry.DataTable.GetDataTable<TBWeaponBase>().GetAllDataRows();
            var equips = TelroDor.GameEntry.DataTable.GetDataTable<TBEquipBase>().GetAllDataRows();
            var items = TelroDor.GameEntry.DataTable.GetDataTable<TBItemBase>().GetAllDataRows();
            var cards = new List<int>();
            // Walks Item(Clone)#0, #1 and so on until one is missing, reading each card's Name
            // text.
            for (int i = 0; GameHost.FindActive("LevelUpPanel/ItemContent/Item(Clone)#" + i) != null; i++)
            {
                var name = Text("LevelUpPanel/ItemContent/Item(Clone)#" + i + "/Name");
                // Each name is looked up among weapons, then equipment, then items, and the first
                // match wins; First throws if a name matches nothing.
                cards.Add(weapons.Where(w => w.Name == name).Select(w => w.Id)
                    .Concat(equips.Where(e => e.Name == name).Select(e => e.Id))
                    .Concat(items.Where(it => it.Name == name).Select(it => it.Id)).First());
            }
            return cards;
        }

        [Fact]
        public void Job13_the_whip_fires_on_its_cooldown_hits_and_kills_and_the_kill_count_rises()
        {
            var host = StartBattle();
            var hits = MonsterHits();
            // The hero starts with exactly one weapon, the whip 10001.
            var whip = Hero.GetAllWeapons().Single();
            Assert.Equal(10001, whip.ID);
            Assert.True(RunUntil(host, () => NowGameData.Instance.KillNum >= 3, 100));
            // Each hit floats up as a TextMeshPro number over the HP bar form, which the screen prints.
            Assert.True(RunUntil(host, () => host.Screen().Split('\n').Any(l => l.Contains("UIHpBar/DamageText") && l.Contains("/Text: \"-")), 5));
            host.Run("wait 0.3");

            Assert.Contains(Engine.SceneObjects, go => go.name == "AttackRound");
            // Whip level 1: 10 damage, x2 on a crit; the bats and skeletons of map 10001 have no armour.
            Assert.NotEmpty(hits);
            Assert.All(hits, d => Assert.Contains(d, new[] { 10, 20 }));
            // The HUD kill counter must show the same value as KillNum.
            Assert.Equal(NowGameData.Instance.KillNum.ToString(), Text("UIMain/Top/KillText"));
            // The kills must have left at least one drop, either still in the scene or already
            // recorded in Global's drops list.
            Assert.True(TheGame.GetScene().GetAllDropItem().Count + Global.Instance.GetDropsList().Count > 0);
        }

        [Fact]
        public void A_damage_number_rises_its_full_half_second_when_its_copy_comes_back_within_a_second()
        {
            var host = StartBattle();
            // The tome 50002 at level 5 (cooldown -40%): the whip strikes every 0.81 s, so a strike
            // takes up a number that the strike before showed and recycled.
            Hero.SetEquipmentAttribute("Cooldown", -0.4f);
            Hero.SetEquipmentAttribute("Armor", 1000);
            var shownAt = new Dictionary<GameObject, float>();
            var shortest = float.MaxValue;
            // 1200 rounds of 0.03 s make about 36 s. Each round dismisses any level-up or box
            // panel that opened, so time keeps running.
            for (int i = 0; i < 1200; i++)
            {
                host.Run("wait 0.03");
                host.Run("tap LevelUpPanel/ItemContent/Item(Clone)#0");
                host.Run("tap BoxPanel/Bg1/LostBtn");
                host.Run("tap BoxPanel/Bg2");
                // A number that becomes active starts a timing, and one that goes inactive ends it
                // and may lower the shortest time. Because copies are pooled, the same GameObject
                // is timed again on each showing.
                foreach (var go in Engine.SceneObjects.Where(go => go.name == "DamageText"))
                {
                    if (go.activeSelf && !shownAt.ContainsKey(go))
                    {
                        shownAt[go] = Time.time;
                    }
                    else if (!go.activeSelf && shownAt.Remove(go, out var from))
                    {
                        shortest = Math.Min(shortest, Time.time - from);
                    }
                }
            }
            // A number shown for less than 0.45 s would mean a reused copy cut its rise short.
            Assert.InRange(shortest, 0.45f, 1f);
        }

        [Theory]
        [InlineData(20001)] [InlineData(10002)] [InlineData(10003)] [InlineData(10004)] [InlineData(20004)] [InlineData(10005)]
        [InlineData(10006)] [InlineData(10007)] [InlineData(20007)] [InlineData(10008)] [InlineData(20008)] [InlineData(10009)]
        [InlineData(20009)] [InlineData(10010)] [InlineData(20010)] [InlineData(10011)] [InlineData(10015)] [InlineData(10016)]
        public void Every_weapon_of_the_attack_round_reaches_monsters_through_its_check(int weaponId)
        {
            // The battle stays paused while the weapon set is swapped; ReSet empties it so that
            // the chosen weapon acts alone.
            var host = StartBattle(resume: false);
            Hero.heroWeapons.ReSet();
            Hero.AddWeapon(weaponId);
            // Untouchable hero and worthless gems, so no death or level-up panel stops the clock.
            Hero.SetEquipmentAttribute("Armor", 1000);
            Hero.SetEquipmentAttribute("Growth", -1);
            var hits = MonsterHits();
            host.Run("tap GetToolPanel/NoVideoBtn");

            var frozen = false;
            var done = RunUntil(host, () =>
            {
                // frozen latches once any live monster is frozen while the hero's freeze prop is
                // off, so only the weapon can have frozen it.
                frozen |= !Hero.frozenProp && LiveMonsters().Any(m => m.FrozenTime > 0);
                // Weapon 10016 is judged by freezing and every other weapon by a hit or a kill;
                // 10011 gets 100 s instead of 70.
                return weaponId == 10016 ? frozen : hits.Count > 0 || NowGameData.Instance.KillNum > 0;
            }, weaponId == 10011 ? 100 : 70, takeBoxes: true);
            Assert.True(done, "weapon " + weaponId + " never reached a monster");
        }

        [Fact]
        public void The_bullet_speed_attribute_drives_the_thrown_weapons()
        {
            var host = StartBattle(resume: false);
            Hero.heroWeapons.ReSet();
            Hero.AddWeapon(10015);
            Hero.SetEquipmentAttribute("BulletSpeed", 1);
            host.Run("tap GetToolPanel/NoVideoBtn");
            // The tracker is taken from the scene right after resuming, and its position is
            // sampled again after 0.3 s.
            var tracker = Engine.SceneObjects.First(go => go.name == "Attack_Tracker" && go.activeInHierarchy).transform;
            var from = tracker.position;
            host.Run("wait 0.3");
            // Tracker speed 4 x BulletSpeed 2 = 8 units a second.
            Assert.Equal(8f * 0.3f, Vector3.Distance(from, tracker.position), 1);
        }

        [Fact]
        public void Thrown_knives_that_hit_nothing_are_gone_after_their_duration()
        {
            var host = StartBattle(resume: false);
            Hero.heroWeapons.ReSet();
            Hero.AddWeapon(10003);
            Hero.SetEquipmentAttribute("Armor", 1000);
            Hero.SetEquipmentAttribute("Growth", -1);
            host.Run("tap GetToolPanel/NoVideoBtn");
            // Six seconds let several throws run past their two-second duration.
            host.Run("wait 6");
            // Speed 10 for Duration 2: no knife gets more than 20 units out.
            var knives = Engine.SceneObjects.Where(go => go.name == "Attack_Knife" && go.activeInHierarchy).ToList();
            Assert.NotEmpty(knives);
            Assert.All(knives, k => Assert.True(Vector3.Distance(k.transform.position, Hero.GetRoot().position) < 20.5f));
        }

        [Fact]
        public void Garlic_keeps_the_player_area_when_it_levels_up()
        {
            var host = StartBattle(resume: false);
            Hero.heroWeapons.ReSet();
            // Weapons added through NowGameData reach the hero; the second add raises the garlic
            // to level 2.
            NowGameData.Instance.AddPlayerWeapon(10008, 1);
            // The candelabra: Area +10%.
            NowGameData.Instance.AddPlayerEquip(50004, 1);
            host.Run("tap GetToolPanel/NoVideoBtn");
            host.Run("wait 0.5");
            var garlic = Engine.SceneObjects.First(go => go.name == "Attack_Garlic" && go.activeInHierarchy).transform;
            // Level 1: area 1.0 times the candelabra's 1.1.
            Assert.Equal(1.1f, garlic.localScale.x, 3);
            NowGameData.Instance.AddPlayerWeapon(10008, 1);
            host.Run("wait 0.1");
            // Level 2: Area 1.1 x the player's Area 1.1.
            Assert.Equal(1.21f, garlic.localScale.x, 3);
        }

        [Fact]
        public void Hits_deal_base_damage_times_power_times_crit_minus_armour()
        {
            // Difficulty 1 of map 10001 gives monsters 1 armour; Luck 21 makes every hit a crit (0.05 x 21 >= 1).
            var host = StartBattle(resume: false, harder: true);
            // HardIndex 1 confirms that the harder difficulty was chosen.
            Assert.Equal(1, TheGame.HardIndex);
            // Attributes add to the base: Luck 20 gives the 21 in the comment above, and Power 0.5
            // gives the 1.5 factor used below.
            Hero.SetEquipmentAttribute("Luck", 20);
            Hero.SetEquipmentAttribute("Power", 0.5f);
            var hits = MonsterHits();
            host.Run("tap GetToolPanel/NoVideoBtn");
            Assert.True(RunUntil(host, () => hits.Count >= 3, 100));

            // round(10 x 1.5 x 2 - 1) = 29
            Assert.All(hits, d => Assert.Equal(29, d));
        }

        [Fact]
        public void Job15_pickups_fill_xp_heal_add_gold_open_the_chest_and_are_saved_for_the_collection()
        {
            var host = StartBattle(resume: false);
            Hero.heroWeapons.ReSet();
            // CurHp 50 leaves room for the heart's 30 of healing.
            Hero.CurHp = 50;
            host.Run("tap GetToolPanel/NoVideoBtn");

            // The gem's value of 3 is the XP it gives: 3 of 5 shows as 60 on the slider.
            Drop(60001, new Vector3(0.3f, 0), 3);
            Drop(60004, new Vector3(-0.3f, 0));
            Drop(60006, new Vector3(0, 0.3f));
            host.Run("wait 2");

            // 3 XP of the 5 level 1 needs; the heart heals 30; the coin gives 5.
            Assert.Equal(60f, TestGame.Find<Slider>("UIMain/Top/ExpSlider").value, 1);
            // 50 plus the heart's 30.
            Assert.Equal(80f, Hero.CurHp, 1);
            Assert.Equal("5", Text("UIMain/Top/GoldText"));
            Assert.Equal(5, NowGameData.Instance.GoldNum);

            Drop(60013, new Vector3(0.3f, 0.3f));
            host.Run("wait 1");
            // Picking the chest opens BoxPanel and records its id as BoxTid.
            Assert.NotNull(GameHost.FindActive("BoxPanel/Bg1/LostBtn"));
            Assert.Equal(60013, NowGameData.Instance.BoxTid);
            // Every picked id is saved to Global's drops list.
            foreach (var id in new[] { 60001, 60004, 60006, 60013 })
            {
                Assert.Contains(id, Global.Instance.GetDropsList());
            }
        }

        [Fact]
        public void Skill_props_magnet_flame_freeze_and_bomb_act()
        {
            var host = StartBattle(resume: false);
            Hero.heroWeapons.ReSet();
            Hero.SetEquipmentAttribute("Armor", 1000);
            var hits = MonsterHits();
            host.Run("tap GetToolPanel/NoVideoBtn");

            // Magnet: gems far outside the pickup radius all fly to the hero.
            for (int i = 0; i < 4; i++)
            {
                // Four gems from 3 to 6 units right and 3 units down, beyond the pickup radius.
                Drop(60001, new Vector3(3 + i, -3));
            }
            Drop(60010, new Vector3(0.3f, 0));
            // Done when no drop with the ItemClass AddXP remains in the scene.
            Assert.True(RunUntil(host, () => TheGame.GetScene().GetAllDropItem().All(d => d.ItemClass != "AddXP"), 5));
            host.Run("wait 0.5");
            // Four gems of value 1 give 4 of the 5 XP that level 1 needs, at 20 per XP: 80.
            Assert.Equal(80f, TestGame.Find<Slider>("UIMain/Top/ExpSlider").value, 1);
            // From here on gems are worth nothing, so kills cannot open the level-up panel.
            Hero.SetEquipmentAttribute("Growth", -1);

            // Flame: a fire zone on the hero deals the table damage (10, never a crit) to monsters that come close.
            Assert.True(RunUntil(host, () => LiveMonsters().Any(m => Vector3.Distance(m.GetRoot().position, Hero.GetRoot().position) < 2), 50, takeBoxes: true));
            Drop(60011, new Vector3(0.3f, 0));
            Assert.True(RunUntil(host, () => hits.Count >= 2, 15, takeBoxes: true));
            Assert.NotNull(Engine.SceneObjects.FirstOrDefault(go => go.name == "Prop_Flame(Clone)"));
            // The hero has no weapons, so every hit recorded since MonsterHits comes from the
            // flame.
            Assert.All(hits, d => Assert.Equal(10, d));
            Assert.Contains(UnityGameFramework.Runtime.GameEntry.GetComponent<UnityGameFramework.Runtime.SoundComponent>().Playing,
                s => s.Loop && s.AssetName.Contains("Prop_Flame_Loop"));

            // Freeze: while it lasts every monster stands still.
            Drop(60009, new Vector3(0.3f, 0));
            host.Run("wait 1");
            Assert.True(Hero.frozenProp);
            var still = LiveMonsters().Where(m => m.FrozenTime > 0).ToList();
            Assert.NotEmpty(still);

            // Bomb: every monster on screen dies.
            var onScreen = LiveMonsters().Where(m => Mathf.Abs(m.GetRoot().position.x - Hero.GetRoot().position.x) < Hero.screenBox.x / 2 - 0.5f
                && Mathf.Abs(m.GetRoot().position.y - Hero.GetRoot().position.y) < Hero.screenBox.y / 2 - 0.5f).ToList();
            Assert.NotEmpty(onScreen);
            Drop(60008, new Vector3(0.3f, 0));
            host.Run("wait 1");
            Assert.All(onScreen, m => Assert.True(m.IsDead));
        }

        [Fact]
        public void Luck_weighs_the_luck_items_of_a_loot_table()
        {
            var host = StartBattle(resume: false);
            // Drops are created 50 units away so that the hero does not pick them up during the
            // count.
            var far = Hero.GetRoot().position + new Vector3(0, 50);
            // Loot table 1: luck item 60004 (rarity 3), items 60001 (90) and 60006 (8). Luck 101 makes the heart weigh 303 of 401.
            Hero.SetEquipmentAttribute("Luck", 100);
            for (int i = 0; i < 200; i++)
            {
                DropItemFactory.CreateDropItem(1, far);
            }
            // Table 2 (chance 0.02) holds other ids, so table 1 gave exactly one of these per kill.
            var drops = TheGame.GetScene().GetAllDropItem().Where(d => d.Tid == 60001 || d.Tid == 60004 || d.Tid == 60006).ToList();
            Assert.Equal(200, drops.Count);
            // 303 of 401 gives about 151 hearts from 200 drops.
            Assert.InRange(drops.Count(d => d.Tid == 60004), 120, 190);

            // Table 3 (the brazier's, stage row 6) has a second luck item, chest 60013 (rarity 2): 202 of 303 + 202 + 20.
            var chests = TheGame.GetScene().GetAllDropItem().Count(d => d.Tid == 60013);
            for (int i = 0; i < 200; i++)
            {
                DropItemFactory.CreateDropItem(6, far);
            }
            // 202 of 525 gives about 77 chests from 200 drops.
            Assert.InRange(TheGame.GetScene().GetAllDropItem().Count(d => d.Tid == 60013) - chests, 50, 110);
        }

        [Fact]
        public void Job16_a_full_xp_bar_opens_the_cards_and_a_pick_adds_or_raises_it()
        {
            var host = StartBattle();
            // The first bats arrive together; an untouchable hero lives to collect their gems.
            Hero.SetEquipmentAttribute("Armor", 1000);
            // A budget of 200 s, with chests taken on the way.
            Assert.True(RunUntil(host, () => GameHost.FindActive("LevelUpPanel") != null, 200, takeBoxes: true), "no level-up from kills");
            // The title shows the new level, 2, and the battle is paused.
            Assert.Equal("2", Text("LevelUpPanel/TitleText"));
            Assert.True(TheGame.IsPause);
            var cards = Cards();
            Assert.Equal(3, cards.Count);
            // The three cards must be distinct.
            Assert.Equal(cards.Count, cards.Distinct().Count());

            var picked = cards[0];
            // Levels are read before the pick so the rise can be compared.
            var weaponLevel = NowGameData.Instance.GetWeaponLevel(picked);
            var equipLevel = NowGameData.Instance.GetEquipLevel(picked);
            host.Run("tap LevelUpPanel/ItemContent/Item(Clone)#0");
            host.Run("wait 0.1");
            Assert.Null(GameHost.FindActive("LevelUpPanel"));
            Assert.False(TheGame.IsPause);
            // A weapon card raises the level in NowGameData and in the hero's weapon list; an
            // equipment card raises it only in NowGameData; item cards are not checked.
            if (TelroDor.GameEntry.DataTable.GetDataTable<TBWeaponBase>().GetDataRow(picked) != null)
            {
                Assert.Equal(weaponLevel + 1, NowGameData.Instance.GetWeaponLevel(picked));
                Assert.Equal(weaponLevel + 1, Hero.GetAllWeapons().Single(w => w.ID == picked).Level);
            }
            else if (TelroDor.GameEntry.DataTable.GetDataTable<TBEquipBase>().GetDataRow(picked) != null)
            {
                Assert.Equal(equipLevel + 1, NowGameData.Instance.GetEquipLevel(picked));
            }
        }

        [Fact]
        public void Level_up_never_offers_a_weapon_at_max_level_and_offers_only_unlocked_tools()
        {
            var host = StartBattle();
            // Seven more levels bring the whip to level 8, which this test treats as the maximum.
            NowGameData.Instance.AddPlayerWeapon(10001, 7);
            Assert.Equal(8, Hero.GetAllWeapons().Single().Level);
            var weapons = TelroDor.GameEntry.DataTable.GetDataTable<TBWeaponBase>();
            // Allowed cards are unlocked weapons whose row has Type 1, unlocked equipment, and the
            // heart 60004 and coin 60006.
            var allowed = Global.Instance.GetWeapons().Where(id => weapons.GetDataRow(id).Type == 1)
                .Concat(Global.Instance.GetEquips()).Concat(new[] { 60004, 60006 }).ToList();
            // TestBtn grants enough XP for several level-ups in a row; six are checked here.
            host.Run("tap UIMain/Test/TestBtn");
            for (int round = 0; round < 6; round++)
            {
                Assert.True(RunUntil(host, () => GameHost.FindActive("LevelUpPanel") != null, 5));
                var cards = Cards();
                // A picked clover (luck) may bring a fourth card.
                Assert.InRange(cards.Count, 1, 4);
                Assert.DoesNotContain(10001, cards);
                Assert.All(cards, id => Assert.Contains(id, allowed));
                host.Run("tap LevelUpPanel/ItemContent/Item(Clone)#0");
            }
        }

        [Fact]
        public void Picking_equipment_50011_widens_the_pickup_radius()
        {
            var host = StartBattle();
            // Only the magnet stone is unlocked besides the owned whip.
            Global.Instance.GetWeapons().Clear();
            Global.Instance.GetEquips().Clear();
            Global.Instance.GetEquips().Add(50011);
            var radius = Hero.GetRoot().Find("Model").GetComponent<CircleCollider2D>();
            // The base pickup radius is 0.8; at level 1 the stone multiplies it by 1.3, giving
            // 1.04.
            Assert.Equal(0.8f, radius.radius, 3);

            host.Run("tap UIMain/Test/TestBtn");
            Assert.True(RunUntil(host, () => GameHost.FindActive("LevelUpPanel") != null, 5));
            var index = Cards().IndexOf(50011);
            Assert.True(index >= 0);
            host.Run("tap LevelUpPanel/ItemContent/Item(Clone)#" + index);
            host.Run("wait 0.1");
            Assert.Equal(1, NowGameData.Instance.GetEquipLevel(50011));
            Assert.Equal(0.8f * 1.3f, radius.radius, 3);
        }

        [Fact]
        public void Level_up_draws_the_heart_and_coin_fallback_cards_by_their_weights()
        {
            var host = StartBattle();
            // Nothing unlocked and the whip maxed: the cards come from the heart (rarity 3) and the coin (rarity 8).
            Global.Instance.GetWeapons().Clear();
            Global.Instance.GetEquips().Clear();
            // At level 8 the whip can no longer be offered.
            NowGameData.Instance.AddPlayerWeapon(10001, 7);
            host.Run("tap UIMain/Test/TestBtn");
            var firstCards = new List<int>();
            for (int round = 0; round < 10; round++)
            {
                Assert.True(RunUntil(host, () => GameHost.FindActive("LevelUpPanel") != null, 5));
                firstCards.Add(Cards()[0]);
                host.Run("tap LevelUpPanel/ItemContent/Item(Clone)#0");
            }
            // Over ten rounds the coin must come first at least once.
            Assert.Contains(60006, firstCards);
        }

        [Fact]
        public void Level_up_reroll_after_the_first_cards_used_up_the_fallback_still_deals()
        {
            var host = StartBattle();
            Global.Instance.GetWeapons().Clear();
            Global.Instance.GetEquips().Clear();
            // Luck 4: a draw always takes the player's own unfinished whip first.
            Hero.SetEquipmentAttribute("Luck", 3);
            host.Run("tap UIMain/Test/TestBtn");
            Assert.True(RunUntil(host, () => GameHost.FindActive("LevelUpPanel") != null, 5));
            // The first set holds the whip and both fallback cards.
            Assert.Equal(new[] { 10001, 60004, 60006 }, Cards().OrderBy(id => id));
            AndroidActivity.RewardReady = true;
            host.Run("tap LevelUpPanel/VideoBtn");
            host.Run("wait 0.2");
            // After the reroll the new set holds only the whip.
            Assert.Equal(new[] { 10001 }, Cards());
        }

        [Fact]
        public void Job17_a_picked_chest_opens_the_box_which_draws_rewards_and_gold_and_hands_them_over()
        {
            var host = StartBattle(resume: false);
            Hero.heroWeapons.ReSet();
            Hero.SetEquipmentAttribute("Armor", 1000);
            host.Run("tap GetToolPanel/NoVideoBtn");
            // The chest lies 2 units to the right. Pushing the stick right walks the hero onto it,
            // and the stick is released once BoxPanel opens.
            Drop(60013, new Vector3(2, 0));
            host.Run("stick 1 0");
            Assert.True(RunUntil(host, () => GameHost.FindActive("BoxPanel") != null, 5));
            host.Run("stick 0 0");
            Assert.NotNull(GameHost.FindActive("BoxPanel/Bg1/LostBtn"));
            Assert.True(TheGame.IsPause);
            // Chest 60013 = loot table 101, 3 rewards; gold 10..30 per reward (60016).
            var gold = int.Parse(GameHost.FindActive("BoxPanel").GetComponent<BoxPanel>().GetGoldText.text);
            Assert.InRange(gold, 30, 89);
            var whipLevel = NowGameData.Instance.GetWeaponLevel(10001);

            host.Run("tap BoxPanel/Bg1/LostBtn");
            Assert.Null(GameHost.FindActive("BoxPanel/Bg1"));
            // Exactly three reward rows, #0 to #2, and no fourth.
            var rows = Enumerable.Range(0, 3).Select(i => GameHost.FindActive("BoxPanel/Bg2/ADDCountContent/ItemEntity(Clone)#" + i)).ToList();
            Assert.All(rows, Assert.NotNull);
            Assert.Null(GameHost.FindActive("BoxPanel/Bg2/ADDCountContent/ItemEntity(Clone)#3"));
            // Each row named as the whip raised its level by one.
            var whipRows = Enumerable.Range(0, 3).Count(i => Text("BoxPanel/Bg2/ADDCountContent/ItemEntity(Clone)#" + i + "/Name") == "鞭子");
            Assert.Equal(whipLevel + whipRows, NowGameData.Instance.GetWeaponLevel(10001));

            var goldBefore = NowGameData.Instance.GoldNum;
            host.Run("tap BoxPanel/Bg2");
            host.Run("wait 1.5");
            Assert.Null(GameHost.FindActive("BoxPanel"));
            Assert.False(TheGame.IsPause);
            // At least the shown gold is added; other gold may arrive during the wait.
            Assert.True(NowGameData.Instance.GoldNum >= goldBefore + gold);
            Assert.Equal(NowGameData.Instance.GoldNum.ToString(), Text("UIMain/Top/GoldText"));
        }

        [Fact]
        public void Box_evolves_a_max_level_weapon_whose_equipment_is_owned()
        {
            var host = StartBattle();
            // The whip at level 8 with equipment 50001 owned is the case where the box evolves it.
            NowGameData.Instance.AddPlayerWeapon(10001, 7);
            NowGameData.Instance.AddPlayerEquip(50001, 1);
            host.Run("tap UIMain/Test/BoxBtn");
            host.Run("tap BoxPanel/Bg1/LostBtn");

            // The first row shows the evolved weapon. 10001 is replaced by 20001 at level 1 and
            // recorded as evolved.
            Assert.Equal("血泪", Text("BoxPanel/Bg2/ADDCountContent/ItemEntity(Clone)#0/Name"));
            Assert.False(NowGameData.Instance.HasWeaponID(10001));
            Assert.Equal(1, NowGameData.Instance.GetWeaponLevel(20001));
            Assert.Contains(10001, NowGameData.Instance.GetPlayerEvoed());
            Assert.Equal(20001, Hero.GetAllWeapons().Single().ID);

            host.Run("tap BoxPanel/Bg2");
            host.Run("wait 0.5");
            // The HUD icon must switch to the evolved weapon's sprite; a null sprite becomes null
            // so the comparison fails with a readable value.
            Assert.Equal("sprite Weapon_BloodyTear", TestGame.Find<Image>("UIMain/WeaponContent/WeaponItem(Clone)#0/Image").sprite == null ? null
                : "sprite " + TestGame.Find<Image>("UIMain/WeaponContent/WeaponItem(Clone)#0/Image").sprite.name);
            // The evolved whip keeps striking.
            var hits = MonsterHits();
            Assert.True(RunUntil(host, () => hits.Count > 0, 70));
        }

        [Fact]
        public void Job22_the_hud_test_buttons_and_the_space_key()
        {
            var host = StartBattle();
            var logs = new List<string>();
            // LogReceived is subscribed only around the tap, so only the message button's log is
            // captured: the whip's id and current level.
            Action<string, string, LogType> log = (c, st, t) => logs.Add(c);
            Engine.LogReceived += log;
            host.Run("tap UIMain/Test/MessageBtn");
            Engine.LogReceived -= log;
            Assert.Contains("当前武器是：10001, 等级为：" + NowGameData.Instance.GetWeaponLevel(10001), logs);

            var heroAt = Hero.GetRoot().position;
            host.Run("tap UIMain/Test/AddBox");
            // AddBox places chest 60013 at the hero's position plus (5, 5).
            var chest = TheGame.GetScene().GetNoExpDropItem().Single(d => d.Tid == 60013);
            Assert.Equal(heroAt + new Vector3(5, 5), chest.StartPos);

            // The Space key spawns an active flame prop.
            host.Run("key Space");
            Assert.NotNull(Engine.SceneObjects.FirstOrDefault(go => go.name == "Prop_Flame(Clone)" && go.activeInHierarchy));

            // BoxBtn opens the chest panel at once and pauses; tapping through both stages closes
            // it.
            host.Run("tap UIMain/Test/BoxBtn");
            Assert.NotNull(GameHost.FindActive("BoxPanel/Bg1/LostBtn"));
            Assert.True(TheGame.IsPause);
            host.Run("tap BoxPanel/Bg1/LostBtn");
            host.Run("tap BoxPanel/Bg2");

            // NeedCount (20000) XP: the bar fills and the cards open, one level after another.
            host.Run("tap UIMain/Test/TestBtn");
            Assert.True(RunUntil(host, () => GameHost.FindActive("LevelUpPanel") != null, 3));
            Assert.Equal("2", Text("LevelUpPanel/TitleText"));
            host.Run("tap LevelUpPanel/ItemContent/Item(Clone)#0");
            Assert.True(RunUntil(host, () => GameHost.FindActive("LevelUpPanel") != null, 3));
            Assert.Equal("3", Text("LevelUpPanel/TitleText"));
        }
    }
}
