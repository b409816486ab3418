/*
 * Shared static configuration and session state read by Dssp, Login and Launch.
 */
using Newtonsoft.Json.Linq;

namespace ZenneTix
{

    class Macro
    {
        internal static string channel_code = "flash";
        internal static string pid = "YOUR_PID";
        internal static string game_code = "KSWS";
        /// <summary>
        /// File name started from the "game" subfolder by Launch.Run.
        /// </summary>
        internal static string exe = "sg_web.exe";
        internal static string UserToken = "";
        internal static string uid = "";
        internal static string bootid = "";
        internal static string token = "";
        internal static int gid = 0;

        internal static string MsgType = "1";
        internal static JObject Arguments = new JObject();

        internal static string WinId;
        internal static int CheckTimes = 0;
    }
}
