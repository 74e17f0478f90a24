/*
 * Runs each game scenario in its own dotnet process, started on this test assembly with the
 * scenario name as argument. A case passes when that process exits with code 0 within two minutes.
 * Standard error is collected for the failure message. The Collection attribute stops these cases
 * from running in parallel with other tests in the game window collection.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each case starts the game in its own process (dotnet Game.Tests.dll scenario) under the
    /// display in DISPLAY, and passes when the scenario reaches its end.
    /// </summary>
    [Collection("game window")]
    public class GameJobTests
    {
        public static void RunScenario(string name)
        {
            string dll = typeof(Program).Assembly.Location;
            ProcessStartInfo info = new ProcessStartInfo("dotnet", $"\"{dll}\" {name}")
            {
                WorkingDirectory = Path.GetDirectoryName(dll),
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using (Process p = Process.Start(info))
            {
                StringBuilder error = new StringBuilder();
                // Standard output is read and dropped so the child never blocks on a full pipe.
                p.OutputDataReceived += (s, e) => { };
                p.ErrorDataReceived += (s, e) => error.AppendLine(e.Data);
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                bool exited = p.WaitForExit(120000);
                // Kill(true) ends the whole process tree of a scenario that hangs.
                if (!exited) p.Kill(true);
                else p.WaitForExit();
                Assert.True(exited && p.ExitCode == 0, $"{name}: {error}");
            }
        }

        [Theory]
        [InlineData(nameof(Scenarios.TitleStart))]
        [InlineData(nameof(Scenarios.TitleExit))]
        public void Job1_TitleMenu_StartOrExit(string scenario) => RunScenario(scenario);

        [Fact]
        public void Job2_Play_MoveJumpHook() => RunScenario(nameof(Scenarios.MoveJumpHook));

        [Fact]
        public void Job3_Coin_Save_DieAndRespawn() => RunScenario(nameof(Scenarios.CoinSaveDie));

        [Fact]
        public void Job4_Triggers_TextMusicColourTeleport() => RunScenario(nameof(Scenarios.Triggers));

        [Fact]
        public void Job5_PauseMenu_VolumeWindowExit() => RunScenario(nameof(Scenarios.PauseMenu));

        [Theory]
        [InlineData(nameof(Scenarios.BadEnding))]
        [InlineData(nameof(Scenarios.GoodEnding))]
        public void Job6_Endings(string scenario) => RunScenario(scenario);
    

        [Theory]
        [InlineData(nameof(Scenarios.WallStopsPlayer))]
        [InlineData(nameof(Scenarios.ModesAndMenus))]
        [InlineData(nameof(Scenarios.VolumeToNothingAndBack))]
        public void EngineRules_CollisionMenusGameModes(string scenario) => RunScenario(scenario);
    }
}
