using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Melravia.PureAccess.ADPod.Data;
using Melravia.PureAccess.ADPod.Entity.Common;
using Newtonsoft.Json;
using PANRServ;
using PANRServ.PaSrvrConn;
using Xunit;

namespace PANRServTests
{
    // The jobs of PANRServ's tabs on a first start: its own settings folder (XDG_DATA_HOME) and
    // working folder, the buttons' handlers called as a click calls them.
    public class TabsTests : IDisposable
    {
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        static readonly FieldInfo BaseDir = typeof(FrmMain).Assembly.GetType("PANRServ.Program").GetField("_thisBaseDir");
        readonly ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(FrmMain).Assembly
            .GetType("PANRServ.Properties.Settings").GetProperty("Default").GetValue(null);
        readonly Dictionary<string, object> settingsBefore;
        readonly string xdgDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME"), baseDirBefore = (string)BaseDir.GetValue(null);
        readonly int logMaxBefore = FrmMain.comboBoxLogMaxBytes_Int;
        readonly Timezone timeZonesBefore = TcpClientThreadClass._timeZoneCACHE;
        readonly string dir = Path.Combine(Path.GetTempPath(), "panrserv-tabs-" + Guid.NewGuid().ToString("N"));
        readonly List<FrmMain> forms = new List<FrmMain>();

        public TabsTests()
        {
            settings["PureAccessUrl"].ToString();   // loads them all
            settingsBefore = settings.PropertyValues.Cast<SettingsPropertyValue>().ToDictionary(v => v.Name, v => v.PropertyValue);
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(dir, "xdg"));
            BaseDir.SetValue(null, dir);
            FrmMain._appClosing = false;
        }

        public void Dispose()
        {
            forms.ForEach(form => form.Dispose());
            foreach (var setting in settingsBefore) settings[setting.Key] = setting.Value;
            FrmMain.comboBoxLogMaxBytes_Int = logMaxBefore;
            TcpClientThreadClass._timeZoneCACHE = timeZonesBefore;
            BaseDir.SetValue(null, baseDirBefore);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdgDataHome);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        FrmMain Start()
        {
            var form = new FrmMain();
            forms.Add(form);
            return form;
        }

        internal static object Call(FrmMain form, string method, params object[] args) => typeof(FrmMain).GetMethod(method, Any).Invoke(form, args);
        internal static void Click(FrmMain form, string handler) => Call(form, handler, null, EventArgs.Empty);
        internal static T Field<T>(FrmMain form, string name) => (T)typeof(FrmMain).GetField(name, Any).GetValue(form);

        // Configuration tab: Save Settings copies the form into the settings and rebuilds the
        // services (the settings file itself: see the next test).
        [Fact]
        public void Save_settings_takes_the_form_values_and_rebuilds_the_services()
        {
            var form = Start();
            var services = Field<ILocalConfigDao>(form, "configManager");
            form.textBoxOutputPort_Text = "1325";
            Click(form, "buttonSaveSettings_Click");
            Assert.Equal("1325", services.LocalConfig.OutputPort);
            Assert.NotSame(services, Field<ILocalConfigDao>(form, "configManager"));
        }

        // What Save Settings writes stays encrypted on disk and is what the next start reads. Each
        // start is a domain of its own with PANRServ.exe.config as its configuration file, as the
        // program's process has it (the test host's has no PANRServ settings); Mono's own store of
        // Settings.Default, which the program leaves empty, is removed between them.
        [Fact]
        public void Saved_settings_stay_encrypted_and_load_on_the_next_start()
        {
            InProgram(start => start.Save("1325", "panrserv"));
            var files = Directory.GetFiles(Path.Combine(dir, "xdg"), "user.config", SearchOption.AllDirectories).ToLookup(file => File.ReadAllText(file).Contains("EncryptedData"));
            files[false].ToList().ForEach(File.Delete);
            Assert.DoesNotContain("panrserv", File.ReadAllText(files[true].Single()));
            Assert.Equal("1325 panrserv", InProgram(start => start.Loaded()));
        }

        static string InProgram(Func<ProgramStart, string> job)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            var domain = AppDomain.CreateDomain("PANRServ", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = Path.Combine(bin, "PANRServ.exe.config") });
            try { return job((ProgramStart)domain.CreateInstanceAndUnwrap(typeof(ProgramStart).Assembly.FullName, typeof(ProgramStart).FullName)); }
            finally { AppDomain.Unload(domain); }
        }

        public sealed class ProgramStart : MarshalByRefObject
        {
            readonly LocalConfigDao settings = new LocalConfigDao();

            public string Save(string outputPort, string userName)
            {
                settings.LocalConfig.OutputPort = outputPort;
                settings.LocalConfig.PAUsername = userName;
                settings.SaveLocalConfig();
                return null;
            }

            public string Loaded() => settings.LocalConfig.OutputPort + " " + settings.LocalConfig.PAUsername;
        }

        // Log tab: the level box filters the lines, a shown line also goes to PANRServ-<date>.log
        // in the working folder ("Log to file"), and Purge drops the oldest part the slider asks for.
        [Fact]
        public void Log_level_log_file_and_purge()
        {
            var form = Start();
            form.comboBxLogCtrl_SelectedIndex = 2;
            form.UpdateStatLine(3, "detail line");
            form.UpdateStatLine(2, "normal line");
            Assert.DoesNotContain("detail line", form.textBoxLog_Text);
            Assert.Contains("normal line", form.textBoxLog_Text);
            Assert.Contains("normal line", File.ReadAllText(Path.Combine(dir, "PANRServ-" + DateTime.Now.ToString("yyyy-MM-dd") + ".log")));

            form.textBoxLog_Text = new string('o', 600) + new string('n', 400);
            Field<TrackBar>(form, "trackBarPurgeLog").Value = 6;   // of 10
            Click(form, "buttonPurgeLog_Click");
            Assert.Equal(new string('n', 400), form.textBoxLog_Text);
        }

        // The log clean-up keeps the saved Service Log Days (7 by default): when the day's log file
        // is first written, older dated log files in the working folder are deleted.
        [Fact]
        public void Log_files_older_than_the_saved_days_are_removed()
        {
            string Dated(int daysAgo) => Path.Combine(dir, "PANRServ-" + DateTime.Now.AddDays(-daysAgo).ToString("yyyy-MM-dd") + ".log");
            File.WriteAllText(Dated(9), "old");
            File.WriteAllText(Dated(5), "recent");
            string undated = Path.Combine(dir, "PANRServ-backup-old.log");   // no date where the date goes
            File.WriteAllText(undated, "kept");
            var form = Start();
            typeof(FrmMain).Assembly.GetType("MXPBridgeSrvc.RemoveOldLogFiles").GetField("_currentLogFileName").SetValue(null, "");   // the day's first line
            form.UpdateStatLine(2, "first line");
            Assert.False(File.Exists(Dated(9)));
            Assert.True(File.Exists(Dated(5)));
            Assert.True(File.Exists(undated));
        }

        // The Log maximum size box holds up to 32767 characters: more is cut to 32767, less than 1
        // becomes 1000, and text that is no number the default 15000.
        [Theory]
        [InlineData("99999", 32767)]
        [InlineData("0", 1000)]
        [InlineData("lots", 15000)]
        public void Log_maximum_size_stays_in_its_range(string typed, int kept)
        {
            var form = Start();
            form.comboBoxLogMaxBytes_Text = typed;
            Call(form, "comboBoxLogMaxBytes_SelectedIndexChanged", null, EventArgs.Empty);
            Assert.Equal(kept.ToString(), form.comboBoxLogMaxBytes_Text);
            Assert.Equal(kept, FrmMain.comboBoxLogMaxBytes_Int);
        }

        // Timezone Map tab: with no timezone.json the built-in default fills the grid and the table
        // events are converted with; Export Json writes the grid, an offset mended in it, and that
        // file read back (timezone.json on the next start) is the table.
        [Fact]
        public void Timezone_map_default_export_and_read_back()
        {
            var form = Start();
            Call(form, "FillGridTimezoneMapFromJsonFile", "timezone.json", true, false);
            Assert.Equal(-5.0, TcpClientThreadClass.GetTimezoneTabHours("Eastern", 99));

            Field<DataGridView>(form, "dataGridViewTimezoneMap").Rows.Cast<DataGridViewRow>()
                .Single(row => (string)row.Cells[1].Value == "London").Cells[5].Value = "1";
            form.textBoxTZGrid_ExportJsonFilename_Text = "timezone.json";
            Click(form, "buttonTZGrid_ExportToJson_Click");
            Call(form, "FillGridTimezoneMapFromJsonFile", "timezone.json", false, false);
            Assert.Equal(1.0, TcpClientThreadClass.GetTimezoneTabHours("London", 99));
        }

        // The conversion's rule: a time zone is looked up by label (any case, spaces trimmed); one
        // not in the table, or with an offset that is no number, gets the caller's default.
        [Theory]
        [InlineData(" LONDON ", 1.0)]
        [InlineData("Paris", 99.0)]
        [InlineData("Mars", 99.0)]
        public void Timezone_hours_come_from_the_table_or_the_default(string timezone, double hours)
        {
            TcpClientThreadClass._timeZoneCACHE = JsonConvert.DeserializeObject<Timezone>(
                "{\"Result\":[{\"id\":\"london\",\"label\":\"London\",\"greenwichHourDiff\":\"1\"},{\"id\":\"mars\",\"label\":\"Mars\",\"greenwichHourDiff\":\"far\"}]}");
            Assert.Equal(hours, TcpClientThreadClass.GetTimezoneTabHours(timezone, 99));
        }

        // The Timezone Map's Fill Grid and Add Offsets buttons (hidden on the tab): Fill Grid lists
        // timezone_json.txt of the working folder, Add Offsets takes each label's offset from the
        // last number of its line in timezone.csv.
        [Fact]
        public void Fill_grid_and_add_offsets_read_their_files()
        {
            File.WriteAllText(Path.Combine(dir, "timezone_json.txt"), "{\"Result\":[{\"id\":\"oslo\",\"label\":\"Oslo\",\"greenwichHourDiff\":\"\"}]}");
            File.WriteAllText(Path.Combine(dir, "timezone.csv"), "7,Oslo,+1\n");
            var form = Start();
            var grid = Field<DataGridView>(form, "dataGridViewTimezoneMap");
            grid.AllowUserToAddRows = false;   // an empty grid: Fill Grid asks before clearing rows
            Click(form, "buttonTZGrid_Init_Click");
            Click(form, "buttonTZGrid_AddOffsets_Click");
            Assert.Equal(new object[] { "oslo", "Oslo", "", "", "", "+1", "48" }, grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(cell => cell.Value));
        }

        // The window's size and place are saved with the settings and set on the next start, when
        // they fit the screen.
        [Fact]
        public void Window_size_and_place_are_kept_in_the_settings()
        {
            var form = Start();
            var settingsFile = Field<ILocalConfigDao>(form, "configManager");   // what the next start reads (see above)
            form.Size = new Size(700, 600);
            form.Location = new Point(40, 30);
            Call(form, "SaveCurrentConfiguration", true);
            var next = Start();
            typeof(FrmMain).GetField("configManager", Any).SetValue(next, settingsFile);
            Call(next, "PositionAppFromConfigFile");
            Assert.Equal(new Size(700, 600), next.Size);
            Assert.Equal(new Point(40, 30), next.Location);

            settingsFile.LocalConfig.AppX = "99999";
            var offScreen = Start();
            typeof(FrmMain).GetField("configManager", Any).SetValue(offScreen, settingsFile);
            Call(offScreen, "PositionAppFromConfigFile");
            Assert.NotEqual(99999, offScreen.Location.X);
        }
    }

    // The cloud's stand-in and PANRServ's window, shared with the other cloud jobs.
    [Collection("cloud")]
    public class CloudTabsTests
    {
        readonly PanrServAgainstStandIn panrServ;
        readonly FrmMain form = FrmMain.PanrServForm;

        public CloudTabsTests(PanrServAgainstStandIn standIn) { panrServ = standIn; }

        T OnWindow<T>(Func<T> job) => (T)form.Invoke(job);

        // Answers PromptForString's box, titled title, once it is open.
        static void Answer(string title, string text) => new Thread(() =>
        {
            for (var end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(50))
            {
                Form prompt;
                try { prompt = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open.Text == title); }
                catch (InvalidOperationException) { continue; }   // the list changed while read
                if (prompt == null) continue;
                prompt.BeginInvoke((MethodInvoker)(() =>
                {
                    prompt.Controls.OfType<TextBox>().Single().Text = text;
                    prompt.DialogResult = DialogResult.OK;
                }));
                return;
            }
        }) { IsBackground = true }.Start();

        // Test Pure Access tab: Get User asks for the id and shows the cloud's user; an empty
        // answer ends it with nothing shown.
        [Fact]
        public void Get_user_asks_for_the_id_and_shows_the_user()
        {
            Answer("User id", "87");
            Assert.Contains("FirstName....: David", OnWindow(() => { TabsTests.Click(form, "buttonPATestGetUser_Click"); return TabsTests.Field<TextBox>(form, "txtPureAccessOutput").Text; }));
            Answer("User id", "");
            Assert.Equal("", OnWindow(() => { TabsTests.Click(form, "buttonPATestGetUser_Click"); return TabsTests.Field<TextBox>(form, "txtPureAccessOutput").Text; }));
        }

        // Test Alarms tab: the door list comes from the cloud; the simulated alarm and the LOCKDOWN
        // go out on the Output port.
        [Fact]
        public void Test_alarms_fill_the_doors_and_send_alarm_and_lockdown()
        {
            var doors = OnWindow(() =>
            {
                TabsTests.Click(form, "buttonTestAlarmsFillComboBox_Click");
                var doorBox = TabsTests.Field<ComboBox>(form, "comboBoxTestAlarmsDoors");
                doorBox.SelectedItem = "Garage";
                TabsTests.Field<ComboBox>(form, "comboBoxTestAlarmsAlarms").SelectedItem = "CredentialRejected";
                TabsTests.Click(form, "buttonTestAlarmsSendMsg_Click");
                return doorBox.Items.Cast<string>().ToArray();
            });
            Assert.Equal(new[] { "Main", "Garage" }, doors);
            panrServ.Output(@"<CREDENTIAL REJECTED><Garage>\|");
            // One test message at a time: the next button waits until the loop has taken the last one.
            PanrServAgainstStandIn.Until(() => TcpClientThreadClass._messageForOutputPort == null, () => "the alarm's test message stays queued");
            OnWindow(() => { TabsTests.Click(form, "buttonSendLockDn_Click"); return 0; });
            panrServ.Output(@"<LOCKDOWN><Garage><\d+>\|");
        }
    }
}
