/*
 * Checks the boot sequence through the host. The loading slider is only partly filled after 0.1 s
 * and then gives way to OpenGamePanel. The menu's gold, badges and music come from a save folder
 * that two starts share.
 */
using System.Linq;
using Host;
using TelroDor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void Splash_fills_then_hides_when_the_menu_opens_and_reports_step_10007()
        {
            // The short first wait catches the loading screen before it fills.
            var host = TestGame.Start(seconds: 0.1f);
            var slider = TestGame.Find<Slider>("UILoading/TheSlider");
            Assert.NotNull(slider);
            Assert.True(slider.value < 1f);

            host.Run("wait 1");
            Assert.Null(GameHost.FindActive("UILoading"));
            Assert.NotNull(GameHost.FindActive("OpenGamePanel"));
            Assert.Contains(AndroidActivity.Calls, c => c.Contains("\"step\":\"10007\""));
        }

        [Fact]
        public void Menu_shows_saved_gold_and_badges_and_keeps_gold_across_starts()
        {
            // Both starts use the same folder, so the second start reads what the first session
            // left there.
            var save = TestGame.NewSaveFolder();
            TestGame.Start(save);
            Assert.Equal("0", TestGame.Find<Text>("OpenGamePanel/Gold").text);
            // A fresh save shows no badge on the upgrade button, and the menu music is playing on
            // a loop.
            Assert.Null(GameHost.FindActive("OpenGamePanel/StrengBtn/StrengPoint"));
            Assert.Contains(UnityGameFramework.Runtime.GameEntry.GetComponent<UnityGameFramework.Runtime.SoundComponent>().Playing,
                s => s.Loop && s.AssetName.Contains("BGM_Menu"));

            Global.Instance.GetPlayerGold = 100;
            // Gold and achievement 80001 are set between the starts; afterwards both the upgrade
            // badge and the achievement badge must show.
            Global.Instance.AddAchievementID(80001);
            var host = TestGame.Start(save);
            Assert.Equal("100", TestGame.Find<Text>("OpenGamePanel/Gold").text);
            Assert.NotNull(GameHost.FindActive("OpenGamePanel/StrengBtn/StrengPoint"));
            Assert.NotNull(GameHost.FindActive("OpenGamePanel/AChievementBtn/AchievementPoint"));
            // host.Screen prints each active text as its path, a colon and the quoted value.
            Assert.Contains("OpenGamePanel/Gold: \"100\"", host.Screen());
        }
    }
}
