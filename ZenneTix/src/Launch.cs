/*
 * Starts the game executable with arguments taken from a server response, and reports the result
 * through Dssp.Send. SendMsg starts a helper executable and then ends this process. Both look in
 * the folder of the running executable, the game in its "game" subfolder. Each polls the child
 * briefly before acting. A Win32Exception or FileNotFoundException at start ends the application.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Threading;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace ZenneTix
{
    class Launch
    {
        /// <summary>
        /// Flattens the app_paramas array text into a command line. Brackets and all whitespace are
        /// removed, then commas become spaces. Example: [ "a", "b" ] → "a","b" → "a" "b".
        /// Whitespace inside values is lost.
        /// </summary>
        [Obsolete]
        internal static void Game(JObject res)
        {
            Run(Regex.Replace(Regex.Replace(Regex.Replace(Regex.Replace(res["data"]["app_paramas"].ToString(), @"\[", ""), @"\]", ""), @"\s+",""), @",", " "));
        }


        [Obsolete]
        static void Run(string arguments)
        {
            try
            {
                var path = Path.Combine(
                            Path.GetDirectoryName(
                                Application.ExecutablePath
                                ),
                            "game");
                using (var proc = System.Diagnostics.Process.Start(Path.Combine(path, Macro.exe), arguments))
                {
                    // Waits at most about one second (5 × 200 ms), stopping early if the child
                    // exits. Event 15 is sent either way.
                    for (int i = 0; i < 5; i++)
                    {
                        if (proc.HasExited) break;
                        proc.Refresh();
                        Thread.Sleep(200);
                    }
                    Dssp.Send(15);//游戏启动
                }
            }
            catch (Exception ex) when (ex is Win32Exception || ex is FileNotFoundException)
            {
                // Only these two exception types are handled here; any other propagates to the
                // caller. The failure event goes out before the dialog, and the process exits with
                // code 0 after it is closed.
                Console.WriteLine("The following exception was raised: ");
                Console.WriteLine(ex.Message);
                Dssp.Send(16);//游戏启动失败
                Thread.Sleep(500);
                MessageBox.Show("游戏启动失败，请重试");
                Environment.Exit(0);
            }
        }
        public void Dispose()
        {
            //执行清理工作
            GC.Collect();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Starts sendMsg.exe beside the executable with the given arguments. It waits up to about
        /// 300 ms plus 500 ms, then exits with code 0. A start failure of the two handled types
        /// also exits with 0.
        /// </summary>
        public static void SendMsg(string arguments)
        {
            try
            {
                var path = Path.GetDirectoryName(
                                Application.ExecutablePath
                                );
                using (var proc = System.Diagnostics.Process.Start(
                    Path.Combine(path, "sendMsg.exe"), arguments))
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (proc.HasExited) break;
                        proc.Refresh();
                        Thread.Sleep(100);
                    }
                    Thread.Sleep(500);
                    Environment.Exit(0);
                }
            }
            catch (Exception ex) when (ex is Win32Exception || ex is FileNotFoundException)
            {
                Console.WriteLine("The following exception was raised: ");
                Console.WriteLine(ex.Message);
                Thread.Sleep(500);
                Environment.Exit(0);
            }
        }
    }
}
