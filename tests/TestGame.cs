using System;
using System.IO;
using Host;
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
            var host = new GameHost(saveFolder ?? NewSaveFolder());
            host.Boot();
            host.Run("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return host;
        }

        internal static T Find<T>(string path) where T : Component
        {
            var go = GameHost.FindActive(path);
            return go == null ? null : go.GetComponent<T>();
        }
    }
}
