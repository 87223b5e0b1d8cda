using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MXPBridge;
using Xunit;
using static Tests.MXPBridge.BridgeWindow;

namespace Tests.MXPBridge
{
    // Modes 1 (Analytics to Milestone) and 3 (Bosch) behind the licence check (BridgeWindow), against
    // the VMS stand-in's site (camera "Front Door Camera 1" with the presets Home and Door).
    public class BridgeModeJobsTests
    {
        const string Camera = "Front Door Camera 1";
        const string CameraGuid = "c47a39c4-54da-4311-8ebe-7937c1eab7d1";

        static string MessagesLog { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VideoOS.Platform.Messages.log"); } }

        static long MessagesLength() { return File.Exists(MessagesLog) ? new FileInfo(MessagesLog).Length : 0; }

        // The lines the stand-in logged since the given length of its log.
        static string MessagesSince(long at)
        {
            if (!File.Exists(MessagesLog)) return "";
            using (var s = new FileStream(MessagesLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                s.Seek(at, SeekOrigin.Begin);
                return new StreamReader(s).ReadToEnd();
            }
        }

        static void SendLine(int port, string line)
        {
            using (var c = new TcpClient("127.0.0.1", port))
            {
                byte[] b = Encoding.ASCII.GetBytes(line + "\r\n");
                c.GetStream().Write(b, 0, b.Length);
            }
        }

        static int Count(string text, string part) { return text.Split(new[] { part }, StringSplitOptions.None).Length - 1; }

        static void Click(FormMain f, string button)
        {
            var b = (Button)typeof(FormMain).GetField(button, Any).GetValue(f);
            Assert.True(WaitFor(() => Ui(f, () => b.Enabled), 15), button + " stays disabled");
            Ui(f, () => { b.PerformClick(); return 0; });
        }

        // Device "101" mapped to the site's camera in the ini; Refresh Milestone Cameras (on at
        // start) finds it and ties the row to the camera's item.
        static void MapDevice101(Dictionary<string, string[]> ini, string triggeringEventNumber)
        {
            ini["devMapCol1"] = new[] { "STRING", Camera };
            ini["devMapCol2"] = new[] { "STRING", "101" };
            ini["devMapColGuid"] = new[] { "STRING", CameraGuid };
            ini["devMapColDBMSec"] = new[] { "STRING", "0.0" };
            ini["devMapColDBEvent"] = new[] { "STRING", triggeringEventNumber };
        }

        // Starts the window from the ini; with autoStart, job runs once the local server waits for
        // connections.
        static void RunBridge(Dictionary<string, string[]> ini, Action<FormMain> job)
        {
            Run(ini, f =>
            {
                if (iniFileMX._autoStart)
                    Assert.True(WaitFor(() => Log(f).Contains("Waiting for connection from"), 30), "the local server did not start; log:\n" + Log(f));
                job(f);
            });
        }

        // Rows added by Refresh Milestone Cameras (here at start, from the site) get their
        // schedule On state, so an analytics line for such a camera reaches the VMS at once.
        [Fact]
        public void ModeOneLineForARefreshedCameraReachesTheVmsRightAfterStart()
        {
            int port = FreePortBase();
            RunBridge(Ini(1, port), f =>
            {
                long at = MessagesLength();
                SendLine(port, "<12/14/2026><09:15:00><Motion><" + Camera + "><Zone A><tag1>");
                Assert.True(WaitFor(() => MessagesSince(at).Contains("Server.NewEventCommand\t-\tMELRAVIA_IM-ACX\t" + Camera + " * " + Camera + " Zone A  * Motion * tag1"), 15),
                    "no event reached the VMS; log:\n" + Log(f));
                Assert.DoesNotContain("Per Schedule: Alarm-Not-Generated", Log(f));
            });
        }

        // Stop then Start on the form listens on the local port again.
        [Fact]
        public void ModeOneStopThenStartListensAgain()
        {
            int port = FreePortBase();
            RunBridge(Ini(1, port), f =>
            {
                Click(f, "buttonStop");
                Click(f, "buttonStart");
                Assert.True(WaitFor(() => Count(Log(f), "Waiting for connection from") == 2, 15), "no second listener; log:\n" + Log(f));
                long at = MessagesLength();
                SendLine(port, "<12/14/2026><09:16:00><Motion><" + Camera + "><Zone B><tag2>");
                Assert.True(WaitFor(() => MessagesSince(at).Contains(Camera + " * " + Camera + " Zone B  * Motion * tag2"), 15), "no event after restart; log:\n" + Log(f));
            });
        }

        // PREPOS for an unmapped camera moves none, also right after a mapped one moved.
        [Fact]
        public void ModeThreePreposMovesOnlyAMappedCamera()
        {
            int port = FreePortBase();
            var ini = Ini(3, port);
            MapDevice101(ini, "0");
            RunBridge(ini, f =>
            {
                long at = MessagesLength();
                SendLine(port, "PREPOS 101 Door");
                Assert.True(WaitFor(() => Log(f).Contains("Ran Preset: '" + Camera + "' Door"), 15), "PREPOS 101 moved nothing; log:\n" + Log(f));
                Assert.Equal(1, Count(MessagesSince(at), "Control.TriggerCommand\tDoor"));

                SendLine(port, "PREPOS 999 Door");
                Assert.True(WaitFor(() => Log(f).Contains("('999', byWholeString)") || Count(MessagesSince(at), "Control.TriggerCommand") > 1, 15),
                    "PREPOS 999 was not handled; log:\n" + Log(f));
                Assert.Equal(1, Count(MessagesSince(at), "Control.TriggerCommand"));
                Assert.Equal(1, Count(Log(f), "Ran Preset:"));
            });
        }

        // ZK polling (the ZK-source box) goes on past ten polls of a keep-alive HTTP server.
        [Fact]
        public void ModeOneZkPollingKeepsPolling()
        {
            int zkPort = FreePortBase();
            int polls = 0;
            var zk = new HttpListener();
            zk.Prefixes.Add("http://127.0.0.1:" + zkPort + "/");
            zk.Start();
            var zkThread = new Thread(() =>
            {
                try
                {
                    while (zk.IsListening)
                    {
                        var c = zk.GetContext();
                        new StreamReader(c.Request.InputStream).ReadToEnd();
                        byte[] b = Encoding.UTF8.GetBytes("[{\"id\":" + Interlocked.Increment(ref polls) + ",\"event\":\"Normal Punch Open\"}]");
                        c.Response.ContentLength64 = b.Length;
                        c.Response.OutputStream.Write(b, 0, b.Length);
                        c.Response.OutputStream.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            zkThread.Start();
            try
            {
                var ini = Ini(1, FreePortBase());
                ini["autoStart"] = new[] { "BOOL", "False" };
                ini["zkAddr"] = new[] { "STRING", "127.0.0.1:" + zkPort };
                ini["zkPollFrq"] = new[] { "LONG", "200" };
                RunBridge(ini, f =>
                {
                    var zkSource = (CheckBox)typeof(FormMain).GetField("checkBoxZKSource", Any).GetValue(f);
                    Ui(f, () => zkSource.Checked = true);
                    Click(f, "buttonStart");
                    Assert.True(WaitFor(() => Volatile.Read(ref polls) > 10, 30), "ZK polls stopped at " + polls + "; log:\n" + Log(f));
                });
            }
            finally
            {
                zk.Close();
                zkThread.Join(TimeSpan.FromSeconds(5));
            }
        }

        // With analyMode "Event server", a new-event indication for a mapped device is
        // received by msgCommunication and goes out as the bridge's alarm.
        [Fact]
        public void ModeOneEventServerIndicationGoesOutAsTheBridgesAlarm()
        {
            var ini = Ini(1, FreePortBase());
            ini["analyMode"] = new[] { "LONG", iniFileMX._ANALYMODE_EVNT.ToString() };
            MapDevice101(ini, "1");
            RunBridge(ini, f =>
            {
                try
                {
                    Assert.NotNull(msgCommunication._this);
                    Action indicate = () =>
                    {
                        var ev = new VideoOS.Platform.Data.AnalyticsEvent();
                        ev.EventHeader = new VideoOS.Platform.Data.EventHeader
                        {
                            ID = Guid.NewGuid(), Type = "Analytics", Timestamp = DateTime.Now, Message = "Loitering seen", Name = "Loitering",
                            Source = new VideoOS.Platform.Data.EventSource { Name = "MXPBridge_Device_~101_~Loitering" }
                        };
                        VideoOS.Platform.EnvironmentManager.Instance.SendMessage(
                            new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.Server.NewEventCommand) { Data = ev });
                    };
                    long at = MessagesLength();
                    indicate();
                    Assert.True(WaitFor(() => MessagesSince(at).Contains("Server.NewAlarmCommand\t-\tMX_Bridge Analytics - Loitering\t" + Camera + " * MX_Bridge Analytics - Loitering * Loitering * EventRecord"), 15),
                        "no alarm from the indication; messages:\n" + MessagesSince(at) + "\nlog:\n" + Log(f));

                    // Six queued at once all go out, though a pass sends at most four (the default).
                    at = MessagesLength();
                    lock (msgCommunication._msgCommLock)
                        for (int i = 0; i < 6; i++) { Thread.Sleep(20); indicate(); }
                    WaitFor(() => Count(MessagesSince(at), "Server.NewAlarmCommand") >= 6, 15);
                    Thread.Sleep(1000);
                    Assert.Equal(6, Count(MessagesSince(at), "Server.NewAlarmCommand"));
                }
                finally
                {
                    if (msgCommunication._this != null) { msgCommunication._this.Close(); msgCommunication._this = null; }
                }
            });
        }
    }
}
