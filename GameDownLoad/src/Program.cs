/*
 * Lets only one copy of the downloader run; the first copy opens DownLoadForm.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
namespace GameDownLoad
{
	static class Program
	{
		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Process[] processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            Process current = Process.GetCurrentProcess();
            bool otherCopyRunning = false;
            for (int i = 0; i < processes.Length; i++) {
                Process process = processes[i];
                // The process list is already filtered by name, so the Id check excludes this
                // process.
                if (process.ProcessName == current.ProcessName && process.Id != current.Id) {
                    otherCopyRunning = true;
                }
            }
            // Main returns without showing a form, so the new process ends.
            if (otherCopyRunning) {
                Application.Exit();
            } else {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new DownLoadForm());
            }
		}
	}
}
