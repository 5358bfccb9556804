/*
 * Drives the game through the test host and checks the strings recorded in AndroidActivity.Calls.
 * The areas covered are loading and showing rewarded ads, the rewards that ad buttons grant in
 * menus and battle, analytics events serialized as JSON, forwarding of warnings and errors to the
 * crash reporter, and vibration. Ad tests set AndroidActivity.RewardReady before tapping a
 * VideoBtn so that the show path is taken instead of the load path. Engine.Step or a host wait
 * then lets the callback run. The static TestGame helpers supply the started host, the current
 * Game and the hero.
 */
using System.Collections.Generic;
using Assets.MelneTec;
using Host;
using TelroDor;
using MelneTec;
using UnityEngine;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
    /// <summary>Jobs 23-26: what the game sends to the Android activity stand-in.</summary>
    public class PlatformTests
    {
        [Fact]
        public void Rewarded_ad_loads_when_not_ready_and_rewards_only_on_AdSuccess_when_ready()
        {
            // With the reward not ready, the first request must only ask the activity to load an
            // ad: it shows nothing and never calls back.
            TestGame.Start();
            var results = new List<string>();
            AdManager.Instance.ShowRewardedAd("10004", ADType.Revive, results.Add);
            Engine.Step();
            Assert.Contains("callJava(LoadRewardAd, 0)", AndroidActivity.Calls);
            Assert.DoesNotContain(AndroidActivity.Calls, c => c.Contains("ShowRewardVideoAd"));
            Assert.Empty(results);

            // Marking the reward as ready sends the next request down the show path.
            AndroidActivity.RewardReady = true;
            AdManager.Instance.ShowRewardedAd("10004", ADType.Revive, results.Add);
            // The callback is not invoked inside ShowRewardedAd; it only arrives after the next
            // Engine.Step.
            Assert.Empty(results);
            Engine.Step();
            // The callback gets the string AdSuccess exactly once, and the show call carries the
            // id that was passed in, 10004.
            Assert.Equal(new[] { "AdSuccess" }, results);
            Assert.Contains("callJava(ShowRewardVideoAd, 10004)", AndroidActivity.Calls);
            // The ADType enum name becomes the adPoint field of the AdRequest event, and eventId
            // is written after the caller's fields.
            Assert.Contains("SendAdEvent({\"adPoint\":\"Revive\",\"eventId\":\"AdRequest\"})", AndroidActivity.Calls);
        }

        [Fact]
        public void Start_gear_ad_gives_equipment_50009()
        {
            // EnterBattle leaves the gear panel open with the battle paused, so its VideoBtn can
            // be tapped.
            var host = EnterBattle();
            AndroidActivity.RewardReady = true;
            Do(host, "tap GetToolPanel/VideoBtn");
            Do(host, "wait 0.5");
            Assert.Null(GameHost.FindActive("GetToolPanel"));
            // After a successful ad the equipment map holds 50009 with the value 1, and the
            // Enhance ad point reports AdSuccess.
            Assert.Equal(1, NowGameData.Instance.GetPlayerEquip()[50009]);
            Assert.Contains("SendAdEvent({\"adPoint\":\"Enhance\",\"eventId\":\"AdSuccess\"})", AndroidActivity.Calls);
        }

        [Fact]
        public void Level_up_ad_rerolls_the_cards_once()
        {
            // EndTests.Battle supplies a running battle, and the HUD TestBtn opens the level-up
            // cards once a second has passed.
            var host = EndTests.Battle();
            Do(host, "tap UIMain/Test/TestBtn");
            Do(host, "wait 1");
            Assert.NotNull(GameHost.FindActive("LevelUpPanel/VideoBtn"));
            AndroidActivity.RewardReady = true;
            Do(host, "tap LevelUpPanel/VideoBtn");
            Do(host, "wait 0.2");
            // The VideoBtn is gone after one use, which limits the reroll to once, while a new set
            // of cards is on screen.
            Assert.Null(GameHost.FindActive("LevelUpPanel/VideoBtn"));
            Assert.NotNull(GameHost.FindActive("LevelUpPanel/ItemContent/Item(Clone)"));
            Assert.Contains("SendAdEvent({\"adPoint\":\"GetNext\",\"eventId\":\"AdSuccess\"})", AndroidActivity.Calls);
        }

        [Fact]
        public void Chest_ad_raises_three_rewards_to_five()
        {
            var host = EndTests.Battle();
            Do(host, "tap UIMain/Test/BoxBtn");
            Do(host, "wait 0.2");
            AndroidActivity.RewardReady = true;
            Do(host, "tap BoxPanel/Bg1/VideoBtn");
            Do(host, "wait 0.2");
            var rewards = GameHost.FindActive("BoxPanel/Bg2/ADDCountContent");
            // Only children active in themselves are counted, so rows that stay inactive in
            // ADDCountContent do not raise the total; 5 is what the ad must have raised the
            // rewards to.
            int shown = 0;
            for (int i = 0; i < rewards.transform.childCount; i++)
            {
                shown += rewards.transform.GetChild(i).gameObject.activeSelf ? 1 : 0;
            }
            Assert.Equal(5, shown);
            Assert.Contains("SendAdEvent({\"adPoint\":\"MultGet\",\"eventId\":\"AdSuccess\"})", AndroidActivity.Calls);
        }

        [Fact]
        public void Revive_ad_restores_half_hp_once_per_run()
        {
            var host = EndTests.Battle();
            // PlayUntil keeps the battle going until GameOverPanel is active, which is where the
            // revive offer appears.
            EndTests.PlayUntil(host, "GameOverPanel");
            AndroidActivity.RewardReady = true;
            Do(host, "tap GameOverPanel/VideoBtn");
            Assert.Null(GameHost.FindActive("GameOverPanel"));
            // CurHp must equal MaxHp / 2 as that expression computes it, for example 50 for a
            // MaxHp of 100, and the game must no longer be paused.
            Assert.Equal(Hero.GetAttributeFieldValue("MaxHp") / 2, Hero.CurHp);
            Assert.False(TheGame.IsPause);
            Assert.Contains(AndroidActivity.Calls, c => c.Contains("\"eventId\":\"PlayerRevive\""));

            // Playing on to SettlePanel with GameOverPanel not showing there checks the
            // once-per-run limit on reviving.
            EndTests.PlayUntil(host, "SettlePanel");
            Assert.Null(GameHost.FindActive("GameOverPanel"));
        }

        [Fact]
        public void Analytics_events_reach_the_activity_as_json()
        {
            var host = TestGame.Start();
            // Booting alone sends a GameStep event with step 10009 through SendAdEvent.
            Assert.Contains("SendAdEvent({\"step\":\"10009\",\"eventId\":\"GameStep\"})", AndroidActivity.Calls);

            // Gold and ad events go out through SendAdEvent, while UmManager events go through
            // sendEvent. In each payload the caller's fields keep their order and eventId comes
            // last; a raw JSON string passes through unchanged.
            AdManager.Instance.SendGoldChangeEvent(120, 10003);
            AdManager.Instance.SendRewardAdFailEvent(ADType.MultGet);
            UmManager.sendUmEvent("level_start", new Dictionary<string, string> { { "level", "3" } });
            UmManager.ReportUMEvent("{\"eventId\":\"raw\"}");
            Assert.Contains("SendAdEvent({\"totalGold\":\"120\",\"reason\":\"10003\",\"eventId\":\"GoldChanged\"})", AndroidActivity.Calls);
            Assert.Contains("SendAdEvent({\"adPoint\":\"MultGet\",\"eventId\":\"AdFail\"})", AndroidActivity.Calls);
            Assert.Contains("sendEvent({\"level\":\"3\",\"eventId\":\"level_start\"})", AndroidActivity.Calls);
            Assert.Contains("sendEvent({\"eventId\":\"raw\"})", AndroidActivity.Calls);
        }

        [Fact]
        public void Warnings_and_errors_reach_the_crash_reporter_plain_logs_do_not()
        {
            TestGame.Start();
            // Calls from booting are cleared so that only the three log lines below are counted.
            AndroidActivity.Calls.Clear();
            Debug.Log("just a note");
            Debug.LogError("broken table row");
            Engine.Log(LogType.Warning, "odd value");
            var reports = AndroidActivity.Calls.FindAll(c => c.StartsWith("SendBuglyExceptionLog("));
            // Debug.Log is not forwarded, but the error and the warning are, in the order they
            // were logged. Each is prefixed with its LogType in brackets and a second bracketed
            // field before the message.
            Assert.Equal(2, reports.Count);
            Assert.StartsWith("SendBuglyExceptionLog([Error][", reports[0]);
            Assert.Contains("]broken table row", reports[0]);
            Assert.StartsWith("SendBuglyExceptionLog([Warning][", reports[1]);
        }

        [Fact]
        public void Vibration_reaches_the_activity_callJava()
        {
            TestGame.Start();
            GarvaTor.iphoneVibrate(250);
            // The vibration call must be the most recent recorded call, with its argument passed
            // through as given.
            Assert.Equal("callJava(iphoneVibrate, 250)", AndroidActivity.Calls[AndroidActivity.Calls.Count - 1]);
        }
    }
}
