using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Melravia.PureAccess.ADPod.Common;
using SharedFiles;

namespace PANRServ
{
    internal static class Program
    {
        private static FrmMain formMain;

        public static bool _srvrLogDaysReady = false;

        public static string _logFileNameOnly = "PANRServ.log";

        public static string _thisBaseDir = Directory.GetCurrentDirectory();

        /// <summary>
        ///     The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                try
                {
                    // The form is created inside the inner try so that construction failures are
                    // shown and saved, not only logged.
                    // Mono's WinForms can throw inside its own text-box layout while the window is
                    // first shown and status lines arrive from the listener threads; without a
                    // handler it then closes the window. Logged, and the window goes on.
                    Application.ThreadException += (sender, te) => LogUtil.Error(te.Exception.Message, te.Exception);
                    formMain = new FrmMain();
                    Application.Run(formMain);
                }
                catch (System.Exception e)
                {
                    LogUtil.Error(e.Message, e);
                    var st = new StackTrace(e, true);
                    // Get the top stack frame
                    var frame = st.GetFrame(0);
                    // Get the line number from the stack frame
                    var line = frame?.GetFileLineNumber() ?? 0;
                    string shortFileName;
                    var fileName = frame?.GetFileName();
                    if (fileName == null)
                    {
                        shortFileName = "UnknownFile";
                    }
                    else
                    {
                        var x = fileName.LastIndexOf('\\');
                        if (x >= 0 && fileName.Length > x + 1)
                        {
                            shortFileName = fileName.Substring(x + 1);
                        }
                        else
                        {
                            shortFileName = fileName;
                        }
                    }

                    var exceptionString = $"Exception({shortFileName}[line#{line}]): {e.Message}{e.StackTrace}";

                    MessageBox.Show(exceptionString, "Program.Main()");

                    // Writing the message file can fail on its own, so it is caught here so the
                    // outer handler is not reached for it.
                    try
                    {
                        var fname = _thisBaseDir;
                        if (!fname.EndsWith("\\"))
                        {
                            fname += @"\";
                        }

                        // The message file is overwritten on each failure and opened for the user.
                        fname += @"PANRServMessage.txt";

                        File.WriteAllText(fname, exceptionString);
                        myTools.notepad(fname);
                    }
                    catch (System.Exception e1)
                    {
                        LogUtil.Error(e1.Message, e1);
                    }
                }
            }
            catch (System.Exception e)
            {
                LogUtil.Error(e.Message, e);
                EventLog.WriteEntry("PANRService", "PANRServSrv.Program.Main Exception: " + e.Message);
            }
        }
    }
}
