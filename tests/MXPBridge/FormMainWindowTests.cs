using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MXPBridge;
using Xunit;

namespace Tests.MXPBridge
{
    public class FormMainWindowTests
    {
        // Three free ports in a row: the bridge listens on P (plug-in), talks back on P+1 and serves
        // its service channel on P+2.
        internal static int FreePortBase()
        {
            for (int p = 41000 + new Random().Next(15000); ; p += 3)
            {
                var listeners = new List<TcpListener>();
                try
                {
                    for (int i = 0; i < 3; i++) { var l = new TcpListener(IPAddress.Loopback, p + i); l.Start(); listeners.Add(l); }
                    return p;
                }
                catch (SocketException) { }
                finally { listeners.ForEach(l => l.Stop()); }
            }
        }

        internal static void IniLine(StringWriter w, string name, string type, string value, string init)
        {
            w.WriteLine(name + " :TYPE: " + type);
            w.WriteLine(name + " :VALU: " + value);
            w.WriteLine(name + " :INIT: " + init);
        }

        // What a new process has, when an earlier test's window has closed in this one.
        internal static void AsInANewProcess()
        {
            Program._ApplicationClosing = false;
            XRelay._IPv6MainStarted_ParserFunc = false;
            typeof(FormMain).GetField("_apReady", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            typeof(FormMain).GetField("_keepInForm", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        }

        // Lets the service channel's host thread close its host, as the window leaves it running.
        internal static void StopServiceChannel()
        {
            var hostThread = (Thread)typeof(WCFServer.mxWcfSrvrHost).GetField("_listening_thread", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            WCFServer.mxWcfSrvrHost._wcfServiceState = WCFServer.mxWcfSrvrHost._wcfServiceIsOff;
            hostThread?.Join(10000);
        }

        // Behind the licence check: the test sets what a valid key sets, then starts the window the
        // way Program.Main does after it (new FormMain, its title, openIniFile, Application.Run), in
        // the default mode (2, MELRAVIA to Milestone ACM) from an ini file in a temporary folder.
        [Fact]
        public void MainWindowOpensWithTheTabsAndControlsOfItsMode()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mxpbridge-window-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            int port = FreePortBase();
            var ini = new StringWriter();
            IniLine(ini, "appMode", "LONG", "2", "2");
            IniLine(ini, "autoStart", "BOOL", "True", "True");
            IniLine(ini, "localPort", "LONG", port.ToString(), "85");
            IniLine(ini, "acListenPort", "LONG", (port + 3).ToString(), "1225");
            IniLine(ini, "remoteHost", "STRING", "127.0.0.1", "127.0.0.1");
            IniLine(ini, "remotePort", "LONG", (port + 4).ToString(), "7101");
            foreach (string b in new[] { "matrixAlarm", "matrixEvent", "userCtlAlarm", "userCtlEvent", "alwaysEvent" })
                IniLine(ini, b, "BOOL", "False", "False");
            foreach (string s in new[] { "alarmKeys", "alarmUsers", "alarmEmails", "alarmSends", "alarmSend1sts", "alarmSendNexts", "emailSrvr" })
                IniLine(ini, s, "STRING", "", "");
            File.WriteAllText(Path.Combine(dir, "im-acx.ini"), ini.ToString());

            // What a valid licence key line sets in Program.Main.
            Program._thisBaseDir = dir;
            Program._invalidLicenseKey = false;
            Program._licenseKeyGenerated = 0;
            Program._appExitEarly = false;
            Program._devicesAllowed = 10;
            AsInANewProcess();
            Program._initialLogMessage = "Maximum Device Mappings: 10" + Environment.NewLine;

            List<string> tabs = null;
            string portShown = null, logText = null, wcfState = null;
            bool acmStatusShown = false;
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    var formMain = new FormMain();
                    Program.formMain = formMain;
                    formMain.Text = "MELRAVIA IM-ACX";
                    formMain.openIniFile(Program._inIniFileName, (iniFileMX._appMode == 5));
                    Program.USE_MIP_LOGINDIALOG = iniFileMX._mUser.CompareTo("!") < 0;
                    formMain.Shown += (s, e) =>
                    {
                        var look = new System.Windows.Forms.Timer { Interval = 3000 };
                        look.Tick += (s2, e2) =>
                        {
                            look.Stop();
                            var tabControl = (TabControl)formMain.Controls.Find("tabControlMain", true).Single();
                            tabs = tabControl.TabPages.Cast<TabPage>().Select(p => p.Name).ToList();
                            portShown = formMain.Controls.Find("textBoxListenerPortSC_ACM", true).Single().Text;
                            logText = formMain.textBoxLog.Text;
                            wcfState = formMain.labelStatWcf.Text;
                            acmStatusShown = formMain.Controls.Find("flowStatusStripAcm", true).Single().Visible;
                            formMain.Close();
                        };
                        look.Start();
                    };
                    Application.Run(formMain);
                }
                catch (Exception ex) { failure = ex; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(90)), "the window did not close");
            StopServiceChannel();
            Assert.Null(failure);

            Assert.Equal(new[] { "tabPage1", "tabPageACM", "tabPageAbout" }, tabs);
            Assert.Equal(port.ToString(), portShown);
            Assert.Contains("Maximum Device Mappings: 10", logText);
            Assert.Contains("Service Started.", logText);
            Assert.Equal("Ready", wcfState);
            Assert.True(acmStatusShown);
            // Closing saves the settings back to the ini file.
            Assert.Contains("autoStart :VALU: ", File.ReadAllText(Path.Combine(dir, "im-acx.ini")));
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        // The refused-licence path writes this machine's MAC addresses into the licence file, in
        // the form found_MAC_ADDR matches against.
        [Fact]
        public void RefusedLicenceFileListsThisMachinesMacAddresses()
        {
            string file = Path.Combine(Path.GetTempPath(), "mxpbridge-lic-" + Guid.NewGuid().ToString("N") + ".lic");
            Assert.True(regKey2Aid.openRedirectOutputTo(file, true));
            regKey2Aid._streamWritr.WriteLine("'Send this file to App-Techs to get your License Key.");
            regKey2Aid.do_MAC_ADDR_Output();
            regKey2Aid.closeRedirectOutputTo();

            string[] macLines = File.ReadAllLines(file).Skip(1).ToArray();
            File.Delete(file);
            Assert.NotEmpty(macLines);
            Assert.All(macLines, l => Assert.Matches("^[0-9A-F]{12} : ", l));
            Assert.True(regKey2Aid.found_MAC_ADDR(macLines[0].Substring(0, 12)));
        }
    }
}
