/*
 * Starts the game through a channel login. The first argument is the channel parameter and the
 * optional second is a window id. The launcher reports its start, logs in, then hands the response
 * to Launch.Game and sends the window id and message type.
 */
using System;
using System.Net;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace ZenneTix
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var channel_param = args.Length > 0 ? args[0] : "";
            if (args.Length > 1)
            {
                Macro.WinId = args[1];
            }

            Dssp.Send(1);//启动器启动
            JObject res;
            try
            {
                // Only a WebException is caught; it becomes an empty object, which then fails the
                // data check.
                res = JObject.Parse(Login.Channel(channel_param));
            }
            catch (WebException ex)
            {
                Console.WriteLine(ex.Message);
                res = new JObject();
            }
            // Without "data" no uid can be read, so the launcher stops before launching.
            if (res["data"] == null)
            {
                MessageBox.Show("登录失败，请重试");
                return;
            }

            Macro.uid = res["data"]["uid"].ToString();
            Dssp.UcLoginInfo(Macro.uid);
            Launch.Game(res);
            Launch.SendMsg(Macro.WinId + " " + Macro.MsgType);
        }
    }
}
