/*
 * Menu tests that drive the start screen through GameHost commands and check panel text, button
 * states and the data held in Global. StartWith prepares a save by starting the game once, running
 * a setup that edits Global, then starting again on that folder, so the menu is built from what
 * the first start left. Several tests start a third time on the same folder to show a purchase,
 * talent or claim was kept. The row constants are path prefixes that take a row index after "#".
 * For example, Role + "1" picks the second role row.
 */
using System;
using Host;
using TelroDor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Jobs 3 to 8: the menu's role, map, talent, achievement and collection panels.</summary>
    public class MenuTests
    {
        private const string Role = "SelectRolePanel/ItemsContent/Item(Clone)#";
        private const string Talent = "StrongerPanel/ItemContent/Item(Clone)#";
        private const string Achievement = "AchievementPanel/ItemContent/Item(Clone)#";

        /// <summary>A save made by an earlier run: the setup writes it, then the game starts again on it.</summary>
        private static GameHost StartWith(string save, Action setup)
        {
            // The setup runs between two starts on the same folder, so the second start must read
            // its changes back from the save.
            TestGame.Start(save);
            setup();
            return TestGame.Start(save);
        }

        private static string Text(string path)
        {
            // Shorthand for the text of the Text component at a scene path.
            return TestGame.Find<Text>(path).text;
        }

        [Fact]
        public void Select_role_lists_every_character_enter_sets_the_player_and_close_returns()
        {
            var host = TestGame.Start();
            host.Run("tap OpenGamePanel/StartBtn");
            // Exactly two roles are listed; no third row exists.
            Assert.Equal("骑士", Text(Role + "0/Describe"));
            Assert.Equal("法师", Text(Role + "1/Describe"));
            Assert.Null(GameHost.FindActive(Role + "2"));

            // On a default save the second role shows its lock text and offers neither Buy nor
            // Enter.
            host.Run("tap " + Role + "1");
            Assert.NotNull(GameHost.FindActive(Role + "1/Image/Text"));
            Assert.Null(GameHost.FindActive("SelectRolePanel/BuyBtn"));
            Assert.Null(GameHost.FindActive("SelectRolePanel/EnterBtn"));

            host.Run("tap SelectRolePanel/CloseBtn");
            Assert.Null(GameHost.FindActive("SelectRolePanel"));
            Assert.NotNull(GameHost.FindActive("OpenGamePanel"));

            // After the menu reopens, Enter keeps the first role, id 10001, and moves on to map
            // selection.
            host.Run("wait 0.3");
            host.Run("tap OpenGamePanel/StartBtn");
            host.Run("tap SelectRolePanel/EnterBtn");
            Assert.Equal(10001, TestGame.TheGame.PlayerId);
            Assert.NotNull(GameHost.FindActive("SelectMapPanel"));
        }

        [Fact]
        public void Buying_a_role_takes_its_price_and_stays_unlocked_after_a_restart()
        {
            var save = TestGame.NewSaveFolder();
            var host = StartWith(save, () =>
            {
                // 600 gold plus the role added as not yet unlocked make it buyable at its price of
                // 500.
                Global.Instance.GetPlayerGold = 600;
                Global.Instance.AddRole(10002, false);
            });
            host.Run("tap OpenGamePanel/StartBtn");
            host.Run("tap " + Role + "1");
            Assert.Equal("500", Text("SelectRolePanel/BuyBtn/BuyText"));
            // 600 - 500 leaves 100, and the Buy button disappears once the role is owned.
            host.Run("tap SelectRolePanel/BuyBtn");
            host.Run("wait 0.5");
            Assert.Equal("100", Text("SelectRolePanel/GoldText"));
            Assert.Null(GameHost.FindActive("SelectRolePanel/BuyBtn"));

            // Restarting on the save shows both the lower gold and the unlock were stored.
            host = TestGame.Start(save);
            Assert.Equal(100, Global.Instance.GetPlayerGold);
            Assert.True(Global.Instance.HasRoleUnlock(10002));
            host.Run("tap OpenGamePanel/StartBtn");
            host.Run("tap " + Role + "1");
            host.Run("tap SelectRolePanel/EnterBtn");
            Assert.Equal(10002, TestGame.TheGame.PlayerId);
        }

        [Fact]
        public void Buying_a_role_with_too_little_gold_shows_a_red_price_and_does_nothing()
        {
            var save = TestGame.NewSaveFolder();
            var host = StartWith(save, () =>
            {
                // 499 gold is one short of the 500 price.
                Global.Instance.GetPlayerGold = 499;
                Global.Instance.AddRole(10002, false);
            });
            host.Run("tap OpenGamePanel/StartBtn");
            host.Run("tap " + Role + "1");
            // Screen() marks the price red, and the tap is refused with the disabled-button reply.
            Assert.Contains("SelectRolePanel/BuyBtn/BuyText: \"500\" (red)", host.Screen());
            Assert.Equal("button disabled: SelectRolePanel/BuyBtn", host.Run("tap SelectRolePanel/BuyBtn"));

            // After a restart neither the gold nor the lock has changed.
            TestGame.Start(save);
            Assert.Equal(499, Global.Instance.GetPlayerGold);
            Assert.False(Global.Instance.HasRoleUnlock(10002));
        }

        [Fact]
        public void Map_difficulty_steps_up_to_the_highest_unlocked_and_close_returns_to_the_menu()
        {
            // Difficulty level 1 recorded for map 10001 allows exactly one step, from Normal to
            // Hard.
            var host = StartWith(TestGame.NewSaveFolder(), () => Global.Instance.AddSceneDifficulities(10001, 1));
            host.Run("tap OpenGamePanel/StartBtn");
            host.Run("tap SelectRolePanel/EnterBtn");
            Assert.Equal("幽暗森林", Text("SelectMapPanel/Content/Item(Clone)#0/Describe"));
            Assert.Equal("遗忘墓地", Text("SelectMapPanel/Content/Item(Clone)#1/Describe"));
            // At the lowest difficulty there is no left button; at the highest one unlocked there
            // is no right button.
            Assert.Null(GameHost.FindActive("SelectMapPanel/LeftBtn"));

            host.Run("tap SelectMapPanel/RightBtn");
            Assert.Equal("Difficulty_Hard", TestGame.Find<Image>("SelectMapPanel/NowDiff").sprite.name);
            Assert.Null(GameHost.FindActive("SelectMapPanel/RightBtn"));
            host.Run("tap SelectMapPanel/LeftBtn");
            Assert.Equal("Difficulty_Normal", TestGame.Find<Image>("SelectMapPanel/NowDiff").sprite.name);

            // The second map has no higher level recorded, so its right button stays hidden.
            host.Run("tap SelectMapPanel/Content/Item(Clone)#1");
            Assert.Null(GameHost.FindActive("SelectMapPanel/RightBtn"));
            host.Run("tap SelectMapPanel/CloseBtn");
            Assert.Null(GameHost.FindActive("SelectMapPanel"));
            Assert.NotNull(GameHost.FindActive("OpenGamePanel"));
        }

        [Fact]
        public void Talent_level_up_takes_gold_is_saved_and_closing_refreshes_the_menu()
        {
            var save = TestGame.NewSaveFolder();
            // With 100 gold the talent marker shows on the menu.
            var host = StartWith(save, () => Global.Instance.GetPlayerGold = 100);
            Assert.NotNull(GameHost.FindActive("OpenGamePanel/StrengBtn/StrengPoint"));
            host.Run("tap OpenGamePanel/StrengBtn");
            Assert.Equal("力量", Text("StrongerPanel/MessageEntity/Describe/Name"));
            Assert.Equal("100", Text("StrongerPanel/MessageEntity/LevelUp/Text"));
            // The first talent costs 100. Gold drops to 0, the next price becomes 200, and the
            // first level pip of row 0 fills.
            host.Run("tap StrongerPanel/MessageEntity/LevelUp");
            Assert.Equal("0", Text("StrongerPanel/PlayerGold"));
            Assert.Equal("200", Text("StrongerPanel/MessageEntity/LevelUp/Text"));
            Assert.NotNull(GameHost.FindActive(Talent + "0/Level/NoHave(Clone)#0/Have"));

            // Closing refreshes the menu: gold reads 0 and the talent marker is gone.
            host.Run("tap StrongerPanel/CloseBtn");
            Assert.Equal("0", Text("OpenGamePanel/Gold"));
            Assert.Null(GameHost.FindActive("OpenGamePanel/StrengBtn/StrengPoint"));

            // Talent key 1 is saved at level 1 and gold at 0.
            TestGame.Start(save);
            Assert.Equal(1, Global.Instance.GetTalents()[1]);
            Assert.Equal(0, Global.Instance.GetPlayerGold);
        }

        [Fact]
        public void Talent_level_up_is_refused_with_too_little_gold_and_shows_max_at_the_last_level()
        {
            var host = StartWith(TestGame.NewSaveFolder(), () =>
            {
                // Talent 5 at level 2 shows Max in row 4. Talent 2 at level 1 costs 400, more than
                // the 250 held.
                Global.Instance.GetPlayerGold = 250;
                Global.Instance.AddPlayerTalent(5, 2);
                Global.Instance.AddPlayerTalent(2, 1);
            });
            host.Run("tap OpenGamePanel/StrengBtn");
            host.Run("tap " + Talent + "4");
            Assert.Equal("移速", Text("StrongerPanel/MessageEntity/Describe/Name"));
            Assert.Equal("Max", Text("StrongerPanel/MessageEntity/Max"));
            Assert.Null(GameHost.FindActive("StrongerPanel/MessageEntity/LevelUp"));

            host.Run("tap " + Talent + "1");
            Assert.Null(GameHost.FindActive("StrongerPanel/MessageEntity/Max"));
            Assert.Contains("StrongerPanel/MessageEntity/LevelUp/Text: \"400\" (red)", host.Screen());
            // The refused tap leaves gold at 250 and talent 2 at level 1.
            host.Run("tap StrongerPanel/MessageEntity/LevelUp");
            Assert.Equal("250", Text("StrongerPanel/PlayerGold"));
            Assert.Equal(250, Global.Instance.GetPlayerGold);
            Assert.Equal(1, Global.Instance.GetTalents()[2]);
        }

        [Fact]
        public void Claiming_achievements_grants_every_reward_kind_and_disables_the_row()
        {
            var save = TestGame.NewSaveFolder();
            var host = StartWith(save, () =>
            {
                // Five achievements are recorded unclaimed on a save holding 10 gold.
                Global.Instance.GetPlayerGold = 10;
                foreach (var id in new[] { 80005, 80003, 80001, 80002, 80006 })
                {
                    Global.Instance.AddAchievementID(id);
                }
            });
            host.Run("tap OpenGamePanel/AChievementBtn");
            host.Run("wait 2");
            // Claimed rows move down, so row 0 is the next claimable one on each of the five
            // passes. An empty reply from Run means the tap was accepted.
            for (int i = 0; i < 5; i++)
            {
                Assert.StartsWith("已解锁", Text(Achievement + "0/Dec/DecTopBg/Text"));
                Assert.Equal("", host.Run("tap " + Achievement + "0/Button"));
            }
            host.Run("wait 0.5");
            // The five claims pay 500 gold in all: 10 + 500 = 510.
            Assert.Equal("510", Text("AchievementPanel/GoldText"));
            // After the claims, row 13 is disabled and shows the finish sprite.
            Assert.Equal("button disabled: " + Achievement + "13/Button", host.Run("tap " + Achievement + "13/Button"));
            Assert.Equal("achievement_finish", TestGame.Find<Image>(Achievement + "13/Button").sprite.name);

            // After a restart every reward kind is present: gold, an equipment id, a weapon, a map
            // level, and a role that is added but still locked. Every recorded achievement is
            // marked claimed.
            TestGame.Start(save);
            Assert.Equal(510, Global.Instance.GetPlayerGold);
            Assert.True(Global.Instance.HasEquipId(50010));
            Assert.True(Global.Instance.HasWeaponId(10010));
            Assert.Equal(1, Global.Instance.GetSceneLevel(10001));
            Assert.True(Global.Instance.HasRole(10002));
            Assert.False(Global.Instance.HasRoleUnlock(10002));
            Assert.All(Global.Instance.GetAchievementList().Values, Assert.True);
        }

        [Fact]
        public void Achievement_rows_list_claimable_then_locked_then_claimed_and_locked_ones_refuse_a_tap()
        {
            var host = StartWith(TestGame.NewSaveFolder(), () =>
            {
                // One claimed and one unclaimed achievement. The unclaimed one sorts first with a
                // sign, locked ones follow, and the claimed one is last at row 13.
                Global.Instance.AddAchievementID(80014, true);
                Global.Instance.AddAchievementID(80007);
            });
            host.Run("tap OpenGamePanel/AChievementBtn");
            host.Run("wait 2");
            Assert.Equal("小有积蓄", Text(Achievement + "0/Dec/DecButtomBg/Text"));
            Assert.Equal("初露锋芒", Text(Achievement + "1/Dec/DecButtomBg/Text"));
            Assert.Equal("千人斩", Text(Achievement + "13/Dec/DecButtomBg/Text"));
            Assert.NotNull(GameHost.FindActive(Achievement + "0/HeadBg/Sign"));
            Assert.Equal("achievement_lock", TestGame.Find<Image>(Achievement + "1/Dec/DecTopBg/Image").sprite.name);
            // Taps on a locked row and on the claimed row are both refused, leaving no new
            // achievement and no gold.
            Assert.Equal("button disabled: " + Achievement + "1/Button", host.Run("tap " + Achievement + "1/Button"));
            Assert.Equal("button disabled: " + Achievement + "13/Button", host.Run("tap " + Achievement + "13/Button"));
            Assert.False(Global.Instance.HasAchievementID(80001));
            Assert.Equal(0, Global.Instance.GetPlayerGold);
        }

        [Fact]
        public void Collection_counts_found_entries_and_shows_details_or_not_found()
        {
            var host = StartWith(TestGame.NewSaveFolder(), () =>
            {
                // Two recorded drops give 2 found out of 45 entries. The first entry's details and
                // icon show without a tap.
                Global.Instance.AddDropsID(10001);
                Global.Instance.AddDropsID(60006);
            });
            host.Run("tap OpenGamePanel/CollectBtn");
            host.Run("wait 0.5");
            Assert.Equal("2/45", Text("CollectionPanel/HaveCountText"));
            Assert.Equal("鞭子", Text("CollectionPanel/Dec1"));
            Assert.Equal("Weapon_Whip", TestGame.Find<Image>("CollectionPanel/Icon").sprite.name);

            // The second entry has not been found, so the not-found text replaces its details and
            // the icon is hidden.
            host.Run("tap CollectionPanel/Content/Item(Clone)#1");
            Assert.Equal("尚未发现", Text("CollectionPanel/Dec1"));
            Assert.NotNull(GameHost.FindActive("CollectionPanel/MessageNohave"));
            Assert.Null(GameHost.FindActive("CollectionPanel/Icon"));

            // Closing the collection returns to the menu.
            host.Run("tap CollectionPanel/CloseBtn");
            Assert.NotNull(GameHost.FindActive("OpenGamePanel"));
        }
    }
}
