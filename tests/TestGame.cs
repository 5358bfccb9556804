using System;
using System.IO;
using System.Runtime.CompilerServices;
using Host;
using TelroDor;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the game through the host, each test in a save folder of its own.</summary>
    internal static class TestGame
    {
        internal static string NewSaveFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "telrodor-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        internal static GameHost Start(string saveFolder = null, float seconds = 1.5f)
        {
            // Built elsewhere (--artifacts-path), the host still finds src/Assets from the repository folder.
            Directory.SetCurrentDirectory(RepoFolder());
            var host = new GameHost(saveFolder ?? NewSaveFolder());
            host.Boot();
            host.Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return host;
        }

        private static string RepoFolder([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), ".."));
        }

        internal static Game TheGame
        {
            get { return ((ProcedureMain)TelroDor.GameEntry.Procedure.CurrentProcedure).GetGame(); }
        }

        internal static Player Hero
        {
            get { return TheGame.GetScene().GetPlayer(); }
        }

        /// <summary>A command that must print nothing.</summary>
        internal static void Do(GameHost host, string command)
        {
            Assert.Equal("", host.Run(command));
        }

        /// <summary>Menu -> role -> map (row index, or the first; one difficulty up) -> EnterBtn, then 1 s: the gear panel is up, the battle paused.</summary>
        internal static GameHost EnterBattle(GameHost host = null, int mapRow = -1, bool harder = false)
        {
            host = host ?? Start();
            Do(host, "tap OpenGamePanel/StartBtn");
            Do(host, "wait 0.5");
            Do(host, "tap SelectRolePanel/EnterBtn");
            Do(host, "wait 0.5");
            if (mapRow >= 0)
            {
                Do(host, "tap SelectMapPanel/Content/Item(Clone)#" + mapRow);
            }
            if (harder)
            {
                Do(host, "tap SelectMapPanel/RightBtn");
            }
            Do(host, "tap SelectMapPanel/EnterBtn");
            Do(host, "wait 1");
            return host;
        }

        internal static T Find<T>(string path) where T : Component
        {
            var go = GameHost.FindActive(path);
            return go == null ? null : go.GetComponent<T>();
        }
    }
}
