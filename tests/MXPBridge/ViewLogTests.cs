using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests.MXPBridge
{
    public class ViewLogTests
    {
        // View Log (FormMain.buttonViewLog_Click) hands myTools.notepad the program's folder ended
        // by a backslash and the day's log file name: the Notepad stand-in beside the program must
        // start on that file.
        [Fact]
        public void ViewLogStartsNotepadOnTheLogFile()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);     // beside MXPBridge.exe
            string name = "viewlog-" + Guid.NewGuid().ToString("N") + ".log";
            File.WriteAllText(Path.Combine(dir, name), "a log line");
            int pid = 0;
            try
            {
                SharedFiles.myTools.notepad(dir + "\\", name);
                for (DateTime deadline = DateTime.Now.AddSeconds(20); pid == 0 && DateTime.Now < deadline; Thread.Sleep(200))
                {
                    foreach (string p in Directory.GetDirectories("/proc"))
                    {
                        string cmdline = "";
                        try { cmdline = File.ReadAllText(Path.Combine(p, "cmdline")); } catch (Exception) { }
                        if (cmdline.Contains("Notepad.exe") && cmdline.Contains(name)) pid = int.Parse(Path.GetFileName(p));
                    }
                }
                Assert.NotEqual(0, pid);
            }
            finally
            {
                if (pid != 0) Process.GetProcessById(pid).Kill();
                File.Delete(Path.Combine(dir, name));
            }
        }
    }
}
