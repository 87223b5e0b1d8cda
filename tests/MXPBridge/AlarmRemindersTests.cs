using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using MXPBridge;
using Xunit;
using static Tests.MXPBridge.BridgeWindow;

namespace Tests.MXPBridge
{
    public class AlarmRemindersTests
    {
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
            var ini = Ini(1, FreePortBase());
            ini["autoStart"] = new[] { "BOOL", "False" };
            ini["alarmUsers"] = new[] { "STRING", "alice" };
            ini["alarmEmails"] = new[] { "STRING", "alice@example.test" };
            ini["alarmSends"] = new[] { "STRING", "true" };
            List<string> users = null, rowIds = null, states = null;
            int timers = 0, bobs = 0;
            string[] alarmIds = new string[2];
            Run(ini, formMain =>
            {
                Control Find(string name) => formMain.Controls.Find(name, true).Single();
                var usersGrid = (DataGridView)Ui(formMain, () => Find("dataGridViewUsers"));
                WaitFor(() => Ui(formMain, () => usersGrid.Rows.Count) > 1, 15);
                Ui(formMain, () =>
                {
                    users = usersGrid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToList();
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
                    return 0;
                });
                // A users file with a run of sibling groups loads at once, each user once.
                var doc = new System.Xml.XmlDocument();
                doc.LoadXml("<Root>" + string.Concat(Enumerable.Repeat("<Group/>", 24)) + "<USERITEM><User DomainAccountName=\"bob\"/></USERITEM></Root>");
                Assert.True(Task.Run(() => Ui(formMain, () => { formMain.traverseForNewUsers_addToUserGrid(doc.DocumentElement); return 0; })).Wait(10000), "loading the users hangs");
                bobs = Ui(formMain, () => usersGrid.Rows.Cast<DataGridViewRow>().Count(r => (string)r.Cells[0].Value == "bob"));
            }, alarmReminders: true);

            // The ini's users, DEFAULT USER first, and no new-row line.
            Assert.Equal(new[] { "DEFAULT USER", "alice" }, users);
            Assert.Equal(2, timers);
            Assert.Equal(alarmIds, rowIds);
            // In progress (state 4) reached the second alarm's row, picked by its reminder.
            Assert.Equal(new[] { "1", "4" }, states);
            Assert.Equal(1, bobs);
        }
    }
}
