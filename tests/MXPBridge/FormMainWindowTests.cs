using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MXPBridge;
using Xunit;
using static Tests.MXPBridge.BridgeWindow;

namespace Tests.MXPBridge
{
    public class FormMainWindowTests
    {
        // Behind the licence check (BridgeWindow), in the default mode (2, MELRAVIA to Milestone ACM).
        [Fact]
        public void MainWindowOpensWithTheTabsAndControlsOfItsMode()
        {
            int port = FreePortBase();
            var ini = Ini(2, port);
            ini["acListenPort"] = new[] { "LONG", (port + 3).ToString() };
            ini["remotePort"] = new[] { "LONG", (port + 4).ToString() };

            List<string> tabs = null;
            string portShown = null, logText = null, wcfState = null;
            bool acmStatusShown = false;
            string dir = Run(ini, formMain =>
            {
                WaitFor(() => Log(formMain).Contains("Service Started.") && Ui(formMain, () => formMain.labelStatWcf.Text) == "Ready", 15);
                Ui(formMain, () =>
                {
                    var tabControl = (TabControl)formMain.Controls.Find("tabControlMain", true).Single();
                    tabs = tabControl.TabPages.Cast<TabPage>().Select(p => p.Name).ToList();
                    portShown = formMain.Controls.Find("textBoxListenerPortSC_ACM", true).Single().Text;
                    logText = formMain.textBoxLog.Text;
                    wcfState = formMain.labelStatWcf.Text;
                    acmStatusShown = formMain.Controls.Find("flowStatusStripAcm", true).Single().Visible;
                    return 0;
                });
            });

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
