/*
 * Runs GameDownLoad.exe from a fresh copy of its output folder with no sg/ folder. The tests then
 * check the requests and launch lines it adds to the shared log.
 */
using System.IO;
using GameDownLoad;
using Xunit;

namespace Tests
{
    public class GameDownLoadTests
    {
        /// <summary>
        /// Each -key=value argument reaches the game as key=value, joined by commas.
        /// </summary>
        const string Game = "publish.exe uid=player1,token=t1,pf=pc,extend=e1\n";

        static string Run(string folder, string arguments = "-uid=player1 -token=t1 -pf=pc -extend=e1", string unreachable = null)
        {
            return Programs.Run(Path.Combine(folder, "GameDownLoad.exe"), arguments, "publish.exe", unreachable);
        }

        [Fact]
        public void DownloadsTheGameOnceAndLaunchesItEachRun()
        {
            // Leaving out sg/ forces the first run to download.
            var folder = Programs.CopyOutput("GameDownLoad", "sg");
            Assert.Matches("(?s)^POST http://stats.example:8001/api/device_information/.*/api/qqconvert\\?[^\n]*login_type=1&"
                + ".*GET http://cdn.example/sg/md5.json\n.*GET http://cdn.example/sg/1.0.1.zip\n.*login_type=9&[^\n]*\n" + Game, Run(folder));
            Assert.True(File.Exists(Path.Combine(folder, "sg/publish.json")));
            // The second run finds a matching publish.json, so no zip is fetched.
            var log = Run(folder);
            Assert.DoesNotContain(".zip", log);
            Assert.EndsWith(Game, log);
        }

        [Fact]
        public void DownloadsAgainWhenTheGameIsOutOfDate()
        {
            var folder = Programs.CopyOutput("GameDownLoad", "sg");
            Directory.CreateDirectory(Path.Combine(folder, "sg"));
            // An older appVersion forces a download, and extraction then overwrites publish.json
            // with 1.0.1.
            File.WriteAllText(Path.Combine(folder, "sg/publish.json"), "{\"appVersion\": \"1.0.0\"}");
            Assert.Contains("GET http://cdn.example/sg/1.0.1.zip\n", Run(folder));
            Assert.Contains("1.0.1", File.ReadAllText(Path.Combine(folder, "sg/publish.json")));
        }

        [Fact]
        public void LaunchesTheGameWhenTheStatsServerIsUnreachable()
        {
            // With the stats host unreachable, the game must still be launched.
            Assert.EndsWith(Game, Run(Programs.CopyOutput("GameDownLoad", "sg"), unreachable: "http://stats.example:8001"));
        }

        [Fact]
        public void IgnoresAnArgumentWithTwoEqualSigns()
        {
            var log = Run(Programs.CopyOutput("GameDownLoad", "sg"), "-uid=player1 -token=a=b -pf=pc -extend=e1");
            // A value with a second '=' is dropped, so the token reaches the game empty.
            Assert.Contains("publish.exe uid=player1,token=,pf=pc,extend=e1\n", log);
        }

        [Fact]
        public void SizesAreGivenInTheLargestUnitWithTwoDecimals()
        {
            Assert.Equal("512.00B", DownLoadForm.GetSize(512));
            Assert.Equal("1.50KB", DownLoadForm.GetSize(1536));
            // 2L << 40 is 2 TiB; because GB is the largest unit, it shows as 2048.00GB.
            Assert.Equal("2048.00GB", DownLoadForm.GetSize(2L << 40));
        }
    }
}
