using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

// The programs under test share $STUBS_LOG.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs a built program under mono, as stubs/run sets it up, and reads what the run left in $STUBS_LOG.
    /// </summary>
    static class Programs
    {
        public static string Output(string project)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../..", project, "bin/Debug/net48"));
        }

        /// <summary>A copy of the project's output folder, less the files under skip.</summary>
        public static string CopyOutput(string project, string skip = null)
        {
            var from = Output(project);
            var to = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, file.Substring(from.Length + 1));
                if (skip != null && target.StartsWith(Path.Combine(to, skip))) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return to;
        }

        /// <summary>
        /// Runs exe until it ends, or when until is given, until the log shows it (the program is then ended);
        /// returns the log lines that the run added. The hosts in unreachable (no_proxy patterns) bypass the stand-ins and are not found.
        /// </summary>
        public static string Run(string exe, string arguments, string until = null, string unreachable = null)
        {
            var log = Environment.GetEnvironmentVariable("STUBS_LOG");
            var start = File.Exists(log) ? new FileInfo(log).Length : 0;
            var added = "";
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments) { UseShellExecute = false };
            if (unreachable != null) info.EnvironmentVariables["no_proxy"] = unreachable;
            using (var process = Process.Start(info))
            {
                for (int i = 0; i < 600; i++, Thread.Sleep(100))
                {
                    var bytes = File.Exists(log) ? File.ReadAllBytes(log) : new byte[0];
                    added = Encoding.UTF8.GetString(bytes, (int)start, bytes.Length - (int)start);
                    if (until == null ? process.HasExited : added.Contains(until)) break;
                }
                if (!process.HasExited) process.Kill();
                process.WaitForExit();
            }
            return added;
        }
    }
}
