using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MXPBridge;
using Xunit;

namespace Tests.MXPBridge
{
    public class AlarmRemindersTests
    {
        // A window closed earlier in this process leaves three flags unlike a fresh process: the two
        // closing flags silence the next window's status, and _apReady makes the next window's
        // loading of its mode ask the app-mode question. Set them as a fresh process has them.
        static void AsInAFreshProcess()
        {
            Program._ApplicationClosing = false;
            typeof(FormMain).GetField("_keepInForm", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            typeof(FormMain).GetField("_apReady", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        static VideoOS.Platform.Item FindItem(IEnumerable<VideoOS.Platform.Item> items, string name)
        {
            foreach (var it in items) { if (it.Name == name) return it; var c = FindItem(it.GetChildren(), name); if (c != null) return c; }
            return null;
        }

        // Behind the licence check, /A (alarm reminders) from a folder holding the ini and the
        // MXPBUsers.xml shipped beside MXPBridge.exe: the window opens without an error box, each new
        // alarm gets a reminder timer, the picked timer selects its alarm's live row, and "In
        // progress" changes that row.
        [Fact]
        public void AlarmRemindersFollowNewAlarmsToTheirRows()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mxpbridge-alarms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string programDir = AppDomain.CurrentDomain.BaseDirectory;                  // beside MXPBridge.exe
            File.Copy(Path.Combine(programDir, "MXPBUsers.xml"), Path.Combine(dir, "MXPBUsers.xml"));
            int port = FormMainWindowTests.FreePortBase();
            var ini = new StringWriter();
            FormMainWindowTests.IniLine(ini, "appMode", "LONG", "1", "1");
            FormMainWindowTests.IniLine(ini, "localPort", "LONG", port.ToString(), "85");
            FormMainWindowTests.IniLine(ini, "acListenPort", "LONG", (port + 3).ToString(), "1225");
            // The VMS stand-in's server (VideoOS.Platform.Site.xml).
            FormMainWindowTests.IniLine(ini, "remoteHost", "STRING", "127.0.0.1", "127.0.0.1");
            FormMainWindowTests.IniLine(ini, "remotePort", "LONG", "8081", "7101");
            FormMainWindowTests.IniLine(ini, "mUser", "STRING", "admin", "");
            FormMainWindowTests.IniLine(ini, "mPass", "STRING", "admin", "");
            FormMainWindowTests.IniLine(ini, "alarmUsers", "STRING", "alice", "");
            FormMainWindowTests.IniLine(ini, "alarmEmails", "STRING", "alice@example.test", "");
            FormMainWindowTests.IniLine(ini, "alarmSends", "STRING", "true", "");
            File.WriteAllText(Path.Combine(dir, "im-acx.ini"), ini.ToString());

            Program._thisBaseDir = dir;
            Program._invalidLicenseKey = false;
            Program._licenseKeyGenerated = 0;
            Program._appExitEarly = false;
            Program._devicesAllowed = 10;
            Program._initialLogMessage = "Maximum Device Mappings: 10" + Environment.NewLine;
            AsInAFreshProcess();
            int appMode = iniFileMX._appMode;
            iniFileMX._appMode = 5;                                                 // what /A sets

            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);                                     // the folder it is started in
            List<string> users = null, rowIds = null, states = null;
            int timers = 0;
            string[] alarmIds = new string[2];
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
                        var look = new System.Windows.Forms.Timer { Interval = 2000 };
                        look.Tick += (s2, e2) =>
                        {
                            look.Stop();
                            try
                            {
                                Control Find(string name) => formMain.Controls.Find(name, true).Single();
                                users = ((DataGridView)Find("dataGridViewUsers")).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToList();
                                ((TabControl)Find("tabControlMain")).SelectedTab = (TabPage)Find("tabPageAlarmRem");
                                int i = 0;
                                foreach (string camera in new[] { "Front Door Camera 1", "Lobby Camera 2" })
                                {
                                    var item = FindItem(VideoOS.Platform.Configuration.Instance.GetItems(), camera);
                                    var alarm = new VideoOS.Platform.Data.Alarm { Location = camera, StateName = "New" };
                                    alarm.EventHeader = new VideoOS.Platform.Data.EventHeader { ID = Guid.NewGuid(), Type = "Test", Timestamp = DateTime.Now, Message = "test", Name = "test",
                                        Source = new VideoOS.Platform.Data.EventSource { FQID = item.FQID, Name = camera } };
                                    alarmIds[i++] = alarm.EventHeader.ID.ToString();
                                    VideoOS.Platform.EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.Server.NewAlarmCommand) { Data = alarm });
                                }
                                var timerBox = (ComboBox)Find("comboBoxEmailTimers");
                                timers = timerBox.Items.Cast<object>().Count(t => alarmIds.Any(id => t.ToString().EndsWith(id)));
                                // The newest reminder is the one picked (its alarm is the second).
                                ((Button)Find("buttonInprogress")).PerformClick();
                                var alarmRows = ((DataGridView)Find("dataGridViewAlarm")).Rows.Cast<DataGridViewRow>().Reverse().Take(2).Reverse();   // the new alarms' rows
                                rowIds = alarmRows.Select(r => r.Cells.Count > 8 ? r.Cells[8].Value as string : null).ToList();
                                states = alarmRows.Select(r => r.Cells[6].Value + "").ToList();
                            }
                            catch (Exception ex) { failure = ex; }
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
            bool closed = ui.Join(TimeSpan.FromSeconds(90));
            Directory.SetCurrentDirectory(cwd);
            iniFileMX._appMode = appMode;                                           // for the next window in this process
            AsInAFreshProcess();
            Assert.True(closed, "the window did not close (an error box?)");
            Assert.Null(failure);

            // The ini's users, DEFAULT USER first, and no new-row line.
            Assert.Equal(new[] { "DEFAULT USER", "alice" }, users);
            Assert.Equal(2, timers);
            Assert.Equal(alarmIds, rowIds);
            // In progress (state 4) reached the second alarm's row, picked by its reminder.
            Assert.Equal(new[] { "1", "4" }, states);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
