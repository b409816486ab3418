/*
 * Runs ZenneTix.exe with channel parameter player1 and window id 4242, then checks the order of
 * reports, login, game launch and message in the log.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class ZenneTixTests
    {
        [Fact]
        public void LogsInThroughTheChannelAndStartsTheGame()
        {
            var log = Programs.Run(Path.Combine(Programs.Output("ZenneTix"), "ZenneTix.exe"), "player1 4242");
            // The uid is read from the uc_login_info report so that the game command line can be
            // matched against it.
            var uid = Regex.Match(log, "\"uc_login_info\".*\"uid\": \"(\\w+)\"").Groups[1].Value;
            Assert.NotEqual("", uid);
            // The expected order is: start report, channel login, login info, game launch, action
            // 15, then sendMsg with window id 4242 and type 1.
            Assert.Matches("(?s)\"action_type\": 1,.*/dy/channel/login\\?[^\n]*&channel_param=player1&\n.*\"uc_login_info\".*\n"
                + "sg_web.exe -uid=" + uid + " -token=\\w+\n.*\"action_type\": 15,.*\nsendMsg.exe 4242 1\n", log);
        }

        [Fact]
        public void StartsTheGameWhenTheAnalyticsServersAreUnreachable()
        {
            var log = Programs.Run(Path.Combine(Programs.Output("ZenneTix"), "ZenneTix.exe"), "player1 4242", null,
                "*service.games-portal.example,http://dssp.analytics.example");
            Assert.Matches("(?s)/dy/channel/login.*\nsg_web.exe -uid=.*\nsendMsg.exe 4242 1\n", log);
        }

        [Fact]
        public void SendsAChannelParamWithReservedCharactersWhole()
        {
            var log = Programs.Run(Path.Combine(Programs.Output("ZenneTix"), "ZenneTix.exe"), "a&b=c 4242");
            // The & and = are percent-encoded, so the parameter arrives as a single value.
            Assert.Contains("&channel_param=a%26b%3Dc&", log);
        }

        [Fact]
        public void ReportsAFailedStartWhenTheGameIsMissing()
        {
            var folder = Programs.CopyOutput("ZenneTix", "game");
            // Without the game folder the run is ended once action 16 appears in the log.
            var log = Programs.Run(Path.Combine(folder, "ZenneTix.exe"), "player1 4242", "\"action_type\": 16,");
            Assert.Contains("\"action_type\": 16,", log);
            Assert.DoesNotContain("sg_web.exe", log);
        }
    }
}
