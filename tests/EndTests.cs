/*
 * End-to-end tests that drive a running game through GameHost text commands ("tap", "drag",
 * "wait"), then check on-screen text, the Global and NowGameData singletons, the sounds playing,
 * the settings file and the calls recorded by AndroidActivity. Most tests begin with Battle, which
 * walks the menu into a fresh battle. From there they either Quit through the pause panel or
 * PlayUntil a form opens. PassMinutes writes the scene clock directly so time-based rules can be
 * reached without waiting. The singletons are shared and changed by every command, so each
 * assertion depends on the commands run before it.
 */
using System;
using System.Globalization;
using System.IO;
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
    /// Issue 7: pause and settings (job 18), death and revive (19), settlement (20), surviving 30
    /// minutes (21), and the achievement rules judged at settlement.
    /// </summary>
    public class EndTests
    {
        /// <summary>
        /// Reads NowGameData.Instance on every access rather than caching it, so it always points
        /// at the instance the current run holds.
        /// </summary>
        internal static NowGameData Run
        {
            get { return NowGameData.Instance; }
        }

        /// <summary>
        /// True when any sound the SoundComponent lists as playing has an asset name containing the
        /// given text, so "BGM_" matches any background music.
        /// </summary>
        private static bool Playing(string asset)
        {
            return UnityGameFramework.Runtime.GameEntry.GetComponent<UnityGameFramework.Runtime.SoundComponent>().Playing
                .Any(s => s.AssetName.Contains(asset));
        }

        /// <summary>Menu -> role -> map -> EnterBtn -> no gear: the battle runs.</summary>
        internal static GameHost Battle(string save = null)
        {
            // Declines the gear offer with NoVideoBtn, then lets one second of play pass so the
            // battle is running before the caller asserts.
            var host = EnterBattle(Start(save));
            Do(host, "tap GetToolPanel/NoVideoBtn");
            Do(host, "wait 1");
            return host;
        }

        /// <summary>Plays on, taking level-up cards and chests as a person would, until the form opens.</summary>
        internal static void PlayUntil(GameHost host, string form)
        {
            // At most 600 rounds of half a second, about 300 s of game time, before the final
            // assertion decides. The card and chest taps go through host.Run rather than Do,
            // because their targets exist only when a level-up or chest panel happens to be open.
            for (int i = 0; i < 600 && GameHost.FindActive(form) == null; i++)
            {
                Do(host, "wait 0.5");
                host.Run("tap LevelUpPanel/ItemContent/Item(Clone)#0");
                host.Run("tap BoxPanel/Bg1/LostBtn");
                host.Run("tap BoxPanel/Bg2");
            }
            Assert.NotNull(GameHost.FindActive(form));
        }

        private static void PassMinutes(float minutes)
        {
            // Sets GameTime by reflection, in seconds. For example, 30.5 minutes gives 1830 s,
            // which the panels show as "30:30".
            typeof(TelroDor.Scene).GetProperty("GameTime").SetValue(TheGame.GetScene(), minutes * 60f);
        }

        private static void Quit(GameHost host)
        {
            // Opens the pause panel and then quits. The short waits let each panel appear before
            // the next tap and before the caller's assertions.
            Do(host, "tap UIMain/Top/StopBtn");
            Do(host, "wait 0.1");
            Do(host, "tap PausePanel/QuitBtn");
            Do(host, "wait 0.2");
        }

        [Fact]
        public void Pause_shows_stats_and_weapons_switches_music_and_effects_and_continue_resumes()
        {
            var host = Battle();
            Do(host, "tap UIMain/Top/StopBtn");
            Do(host, "wait 0.1");
            Assert.True(TheGame.IsPause);
            // The first stats row shows max HP floored to a whole number.
            Assert.Equal(Mathf.FloorToInt(Hero.GetAttributeFieldValue("MaxHp")).ToString(), TestGame.Find<Text>("PausePanel/Content1/Item1/Value").text);
            // A Knight with no speed bonus moves at the base 0.6, shown as no change.
            Assert.Equal("一", TestGame.Find<Text>("PausePanel/Content1/Item4/Value").text);
            // The starting weapon is listed at level 1 with the whip icon.
            Assert.Equal("1", TestGame.Find<Text>("PausePanel/SkillContent/SkillEntity(Clone)/Text").text);
            Assert.Equal("Weapon_Whip", TestGame.Find<Image>("PausePanel/SkillContent/SkillEntity(Clone)/Icon").sprite.name);
            Assert.True(Playing("BGM_Battle"));

            // Each slider is dragged before its toggle is tapped. The result is music off with the
            // slider at 0, not the 0.2 that was dragged.
            Do(host, "drag PausePanel/MusicSlider 0.2");
            Do(host, "tap PausePanel/MusicBtn");
            Do(host, "drag PausePanel/EffectSlider 0");
            Do(host, "tap PausePanel/EffectBtn");
            Assert.False(Global.Instance.GetMusic);
            Assert.False(Global.Instance.GetSoundEffect);
            Assert.False(Playing("BGM_Battle"));
            // With effects off, PlaySound returns -1 instead of a sound id.
            Assert.Equal(-1, Game.PlaySound("UI", 5));
            Assert.Equal(0f, TestGame.Find<Slider>("PausePanel/MusicSlider").value);
            // Both switches are written to settings.json in the save folder as the string "False".
            var saved = File.ReadAllText(Path.Combine(Engine.SaveFolder, "settings.json"));
            Assert.Contains("\"Player.Music\": \"False\"", saved);
            Assert.Contains("\"Player.SoundEffect\": \"False\"", saved);

            // Turning music back on restarts the battle music and sets the slider to 1, whatever
            // the 0.9 drag was.
            Do(host, "drag PausePanel/MusicSlider 0.9");
            Do(host, "tap PausePanel/MusicBtn");
            Assert.True(Global.Instance.GetMusic);
            Assert.True(Playing("BGM_Battle"));
            Assert.Equal(1f, TestGame.Find<Slider>("PausePanel/MusicSlider").value);

            Do(host, "tap PausePanel/ContinueBtn");
            // GameTime is sampled right after Continue. One second later it must have grown by
            // more than 0.9 s, which shows the clock runs again.
            var time = TheGame.GetScene().GameTime;
            Do(host, "wait 1");
            Assert.Null(GameHost.FindActive("PausePanel"));
            Assert.False(TheGame.IsPause);
            Assert.True(TheGame.GetScene().GameTime > time + 0.9f);
        }

        [Fact]
        public void Quitting_while_the_xp_bar_fills_to_a_level_up_closes_the_hud_without_an_error()
        {
            var host = Battle();
            // Collects only error and exception logs during the quit. The handler is removed
            // before the assertions so later code in the same process does not feed it.
            var errors = new System.Collections.Generic.List<string>();
            Action<string, string, LogType> log = (c, st, t) => { if (t == LogType.Error || t == LogType.Exception) errors.Add(c); };
            Engine.LogReceived += log;
            Do(host, "tap UIMain/Test/TestBtn");
            // The bar's next poll starts its 0.2 s fill to the level-up; quit while it runs.
            for (int i = 0; i < 10 && TestGame.Find<Text>("UIMain/Top/SliderValue").text == "0%"; i++)
            {
                // Waits at most 10 steps of 0.03 s, about 0.3 s, for the label to leave "0%".
                Do(host, "wait 0.03");
            }
            Do(host, "tap UIMain/Top/StopBtn");
            Do(host, "wait 0.03");
            Do(host, "tap PausePanel/QuitBtn");
            host.Run("wait 0.3");
            Engine.LogReceived -= log;
            Assert.NotNull(GameHost.FindActive("SettlePanel"));
            Assert.Empty(errors);
        }

        [Fact]
        public void Music_switched_off_in_battle_stays_off_in_the_menu()
        {
            var host = Battle();
            Do(host, "tap UIMain/Top/StopBtn");
            Do(host, "wait 0.1");
            Do(host, "drag PausePanel/MusicSlider 0");
            Do(host, "tap PausePanel/MusicBtn");
            Do(host, "tap PausePanel/QuitBtn");
            Do(host, "wait 0.2");
            // Leaving through settlement returns to the menu, where no sound named with "BGM_" may
            // be playing.
            Do(host, "tap SettlePanel/EnterBtn");
            Do(host, "wait 0.5");
            Assert.NotNull(GameHost.FindActive("OpenGamePanel"));
            Assert.False(Playing("BGM_"));
        }

        [Fact]
        public void Death_opens_game_over_where_no_ad_only_asks_for_one_and_give_up_settles()
        {
            var host = Battle();
            PlayUntil(host, "GameOverPanel");
            // Death leaves HP at exactly 0, pauses the game and reports a PlayerDeath event
            // through AndroidActivity.
            Assert.Equal(0f, Hero.CurHp);
            Assert.True(TheGame.IsPause);
            Assert.Contains(AndroidActivity.Calls, c => c.Contains("\"eventId\":\"PlayerDeath\""));

            // With no ad available, the video button only requests one (LoadRewardAd) and does not
            // revive, so the give-up button stays on screen.
            Do(host, "tap GameOverPanel/VideoBtn");
            Do(host, "wait 0.5");
            Assert.Equal("callJava(LoadRewardAd, 0)", AndroidActivity.Calls.Last());
            Assert.Equal(0f, Hero.CurHp);
            Assert.NotNull(GameHost.FindActive("GameOverPanel/GiveUpBtn"));

            // Giving up closes both the game-over panel and the HUD and opens settlement.
            Do(host, "tap GameOverPanel/GiveUpBtn");
            Do(host, "wait 0.2");
            Assert.Null(GameHost.FindActive("GameOverPanel"));
            Assert.Null(GameHost.FindActive("UIMain"));
            Assert.NotNull(GameHost.FindActive("SettlePanel"));
        }

        [Fact]
        public void Settlement_shows_the_run_adds_it_to_the_totals_records_achievements_and_returns_to_the_menu()
        {
            // Starts the fresh save once so the saved totals can be set. Battle then starts the
            // game again on the same folder.
            var save = TestGame.NewSaveFolder();
            TestGame.Start(save);
            Global.Instance.GetPlayerGold = 100;
            Global.Instance.KillEnemies = 7;
            var host = Battle(save);
            Do(host, "wait 3");
            // Run values are set after three seconds of play. Kills, level and time are captured
            // just before quitting, since the battle keeps changing them.
            Run.GoldNum = 25;
            Run.PlayerChickens = 5;
            int kills = Run.KillNum;
            int level = Run.Level;
            string time = TimeUtils.FormatTime(TheGame.GetScene().GameTime);

            Quit(host);
            Assert.Equal(time, TestGame.Find<Text>("SettlePanel/LifeTIme").text);
            Assert.Equal(level.ToString(), TestGame.Find<Text>("SettlePanel/Level").text);
            Assert.Equal(kills.ToString(), TestGame.Find<Text>("SettlePanel/Kill").text);
            Assert.Equal("25", TestGame.Find<Text>("SettlePanel/GoldText").text);
            Assert.Equal("1", TestGame.Find<Text>("SettlePanel/WeaponContent/WeaponEntity(Clone)/Text").text);
            // Settlement adds the run to the saved totals: 100 + 25 = 125 gold, and 7 plus this
            // run's kills.
            Assert.Equal(125, Global.Instance.GetPlayerGold);
            Assert.Equal(7 + kills, Global.Instance.KillEnemies);
            // 80009 is recorded unclaimed. Its row appears on the settle panel only after another
            // half second.
            Assert.False(Global.Instance.GetAchievementList()[80009]);
            Do(host, "wait 0.5");
            Assert.Equal("美食家", TestGame.Find<Text>("SettlePanel/ShowAchievement/content2/0/Dec/DecButtomBg/Text").text);

            Do(host, "tap SettlePanel/EnterBtn");
            Do(host, "wait 0.5");
            // Leaving settlement clears the scene, shows the new gold total on the menu and raises
            // the achievement marker.
            Assert.Null(TheGame.GetScene());
            Assert.Null(GameHost.FindActive("SettlePanel"));
            Assert.Equal("125", TestGame.Find<Text>("OpenGamePanel/Gold").text);
            Assert.NotNull(GameHost.FindActive("OpenGamePanel/AChievementBtn/AchievementPoint"));
            Assert.True(Playing("BGM_Menu"));

            // A second run from the same menu must start its clock afresh. After 2 s of waiting
            // GameTime lies between 1.5 and 3.5, not carried over from the first run.
            Do(host, "tap OpenGamePanel/StartBtn");
            Do(host, "wait 0.5");
            Do(host, "tap SelectRolePanel/EnterBtn");
            Do(host, "wait 0.5");
            Do(host, "tap SelectMapPanel/EnterBtn");
            Do(host, "wait 1");
            Do(host, "tap GetToolPanel/NoVideoBtn");
            Do(host, "wait 2");
            Assert.NotNull(GameHost.FindActive("UIMain"));
            Assert.InRange(TheGame.GetScene().GameTime, 1.5f, 3.5f);
        }

        [Fact]
        public void Quitting_after_30_minutes_opens_the_win_panel_which_settles_as_a_win()
        {
            var host = Battle();
            // 30.5 minutes takes the run past 30 minutes, so quitting opens WinPanel instead of
            // settlement and keeps the game paused.
            PassMinutes(30.5f);
            Quit(host);
            Assert.Null(GameHost.FindActive("SettlePanel"));
            Assert.Equal("30:30", TestGame.Find<Text>("WinPanel/LifeTime").text);
            Assert.True(TheGame.IsPause);

            // WinPanel's Enter button leads on to settlement, which shows the same time.
            Do(host, "tap WinPanel/EnterBtn");
            Do(host, "wait 0.2");
            Assert.Null(GameHost.FindActive("WinPanel"));
            Assert.Null(GameHost.FindActive("UIMain"));
            Assert.Equal("30:30", TestGame.Find<Text>("SettlePanel/LifeTIme").text);
            // Surviving 10, 15 and (as the knight) 20 minutes.
            Assert.True(Global.Instance.HasAchievementID(80002));
            Assert.True(Global.Instance.HasAchievementID(80012));
            Assert.True(Global.Instance.HasAchievementID(80013));
        }

        [Fact]
        public void Dying_after_30_minutes_skips_the_revive_offer_and_opens_the_win_panel()
        {
            var host = Battle();
            Do(host, "wait 4");
            // Past 30 minutes no more monsters come, so the ones about now must do it.
            PassMinutes(31f);
            // HP 1 with one revive left. Reaching WinPanel with no GameOverPanel shown proves the
            // revive offer was skipped.
            Hero.CurHp = 1;
            Assert.Equal(1, Run._playerRevive);
            PlayUntil(host, "WinPanel");
            Assert.Null(GameHost.FindActive("GameOverPanel"));
            Assert.Equal(0f, Hero.CurHp);
        }

        [Fact]
        public void Achievements_are_judged_by_their_type_rule_at_settlement()
        {
            var host = Battle();
            // 80004 is stored as already claimed. Settlement must keep it true and leave it out of
            // the reported new ids.
            Global.Instance.AddAchievementID(80004, true);
            Run.Level = 10;                       // type 1 needs more than 10
            Run.GetPlayerWeapon()[10001] = 8;     // type 3: whip at level 8
            Run.GetPlayerWeapon()[10010] = 1;     // type 9: owns the lightning ring
            Run.GetPlayerWeapon()[10002] = 1;
            Run.GetPlayerWeapon()[10003] = 1;     // type 4 (4 weapons) was claimed in an earlier run
            Run.GoldNum = 299;                    // type 6 needs 300
            Run.PlayerKillLight = 10;             // type 7
            Run.KillNum = 500;                    // type 10: 500 kills, unlocks the mage
            Global.Instance.ReviveHP = 300;       // type 5: healed 300 in all

            Quit(host);
            var earned = Global.Instance.GetAchievementList();
            // Exactly six ids are recorded after settlement. The ones judged in this run are
            // stored unclaimed, as 80006 shows.
            Assert.Equal(new[] { 80003, 80004, 80005, 80006, 80008, 80010 }, earned.Keys.OrderBy(k => k).ToArray());
            Assert.True(earned[80004]);
            Assert.False(earned[80006]);
            // Reaching 500 kills sends an UnlockPlayerRole event for role 10002, carrying the
            // run's 299 gold.
            Assert.Contains("SendAdEvent({\"totalGold\":\"299\",\"playerId\":\"10002\",\"eventId\":\"UnlockPlayerRole\"})", AndroidActivity.Calls);
            // The achievement event lists only the five ids earned now, together with the map id
            // 10001.
            Assert.Contains(AndroidActivity.Calls, c => c.Contains("\"achievementId\":\"[80003,80005,80006,80008,80010]\"") && c.Contains("\"sceneId\":\"10001\""));
        }

        [Fact]
        public void A_role_bound_achievement_counts_only_for_that_role()
        {
            var host = Battle();
            PassMinutes(20f);                     // 80013 (knight, 20 minutes) yes
            // Death comes after the clock is set to 20 minutes. Level is then raised before giving
            // up, so settlement judges the new value.
            PlayUntil(host, "GameOverPanel");
            Run.Level = 21;                       // 80001 (any role) yes, 80011 (mage only) no
            Do(host, "tap GameOverPanel/GiveUpBtn");
            Do(host, "wait 0.2");
            var earned = Global.Instance.GetAchievementList();
            Assert.True(earned.ContainsKey(80001));
            Assert.True(earned.ContainsKey(80013));
            Assert.False(earned.ContainsKey(80011));
        }
    }
}
