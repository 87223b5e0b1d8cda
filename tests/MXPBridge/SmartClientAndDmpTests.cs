using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MXPBridge;
using Xunit;
using static Tests.MXPBridge.BridgeWindow;

namespace Tests.MXPBridge
{
    // The Smart-Client relay (mode 0) and the DMP panel paths (mode 1 with doorSys DMP), each run
    // behind the licence check (BridgeWindow), against fakes on free ports of
    // 127.0.0.1 written from what the bridge sends and expects.
    public class SmartClientAndDmpTests
    {
        // Starts the bridge from an ini of the given settings ("name TYPE value"), runs
        // whileRunning(log reader) once the window is shown and returns the status log.
        static string RunBridge(Action<Func<string>> whileRunning, Func<bool> stopped, params string[] settings)
        {
            var values = new Dictionary<string, string[]>();
            var defaults = new[] { "autoStart BOOL True", "localRcvWhen LONG 0", "remoteHost STRING 127.0.0.1" }
                .Concat(new[] { "matrixAlarm", "matrixEvent", "userCtlAlarm", "userCtlEvent", "alwaysEvent" }.Select(b => b + " BOOL False"))
                .Concat(new[] { "alarmKeys", "alarmUsers", "alarmEmails", "alarmSends", "alarmSend1sts", "alarmSendNexts", "emailSrvr" }.Select(k => k + " STRING "));
            foreach (string s in defaults.Concat(settings))
                values[s.Split(' ')[0]] = s.Split(new[] { ' ' }, 3).Skip(1).ToArray();
            string log = null;
            Run(values, f => { whileRunning(() => Log(f)); log = Log(f); }, stopped: stopped);
            return log;
        }

        // Two Smart-Client lines through the bridge in mode 0 to a recipient that answers each line:
        // written one by one, each after the last reply, or both in one write (read line by line).
        static void RelayTwoSmartClientLines(bool inOneWrite)
        {
            var received = new List<string>();
            TcpListener recipient = Fake((n, c) =>
            {
                var reader = new StreamReader(c.GetStream());
                var writer = new StreamWriter(c.GetStream()) { AutoFlush = true };
                for (string line; (line = reader.ReadLine()) != null; )
                {
                    lock (received) received.Add(line);
                    writer.WriteLine("<ACK>|" + received.Count + "|");
                }
            });
            int port = FreePortBase();
            string[] lines = { "<12/13/2026><23:25:00><ALARM><Front Door Camera 1><Zone A>", "<12/13/2026><23:26:00><ALARM><Lobby Camera 2><Zone B>" };
            var replies = new List<string>();
            try
            {
                RunBridge(readLog =>
                {
                    Assert.True(WaitFor(() => readLog().Contains("Waiting for connection from Smart-Client"), 30), readLog());
                    using (var sender = new TcpClient("127.0.0.1", port))
                    {
                        sender.ReceiveTimeout = 10000;
                        var reader = new StreamReader(sender.GetStream());
                        var writer = new StreamWriter(sender.GetStream()) { AutoFlush = true };
                        if (inOneWrite)
                            writer.Write(lines[0] + "\r\n" + lines[1] + "\r\n");
                        foreach (string line in lines)
                        {
                            if (!inOneWrite)
                                writer.WriteLine(line);
                            replies.Add(reader.ReadLine());
                        }
                    }
                }, () => { try { var l = new TcpListener(IPAddress.Any, port); l.Start(); l.Stop(); return true; } catch (SocketException) { return false; } },
                "appMode LONG 0", "doorSys STRING MELRAVIA", "localPort LONG " + port, "remotePort LONG " + PortOf(recipient));
            }
            finally { recipient.Stop(); }

            Assert.Equal(lines, received);
            Assert.Equal(new[] { "<ACK>|1|", "<ACK>|2|" }, replies);
        }

        [Fact]
        public void SmartClientLinesGoToTheRecipientAndItsRepliesComeBack()
        {
            RelayTwoSmartClientLines(false);
        }

        [Fact]
        public void SmartClientDoorCommandsReachADmpPanelAsItsOwnCommands()
        {
            var received = new List<string>();
            TcpListener panel = Fake((n, c) =>
            {
                var reader = new StreamReader(c.GetStream());
                var writer = new StreamWriter(c.GetStream()) { AutoFlush = true };
                for (string line; (line = reader.ReadLine()) != null; )
                {
                    lock (received) received.Add(line.TrimEnd());
                    writer.Write(line.Contains("?WQD01") ? "*WQD01SFront Door" + (char)30 + "*WQD02SBack Door" + (char)30 : "+OK\r\n");
                }
            });
            int port = FreePortBase();
            string log;
            try
            {
                log = RunBridge(readLog =>
                {
                    Assert.True(WaitFor(() => readLog().Contains("Waiting for connection from Smart-Client"), 30), readLog());
                    foreach (var m in new[] { new { Text = "<LOGON><u><p>|<UNLOCK><Front Door>|", Sent = 4 }, new { Text = "<LOGON><u><p>|<ADMIT><Back Door>|<RESETNORMAL><Side Gate>|", Sent = 8 } })
                    {
                        using (var sender = new TcpClient("127.0.0.1", port))
                            new StreamWriter(sender.GetStream()) { AutoFlush = true }.WriteLine(m.Text);
                        Assert.True(WaitFor(() => { lock (received) return received.Count == m.Sent; }, 20), readLog());
                    }
                }, () => true, "appMode LONG 0", "doorSys STRING DMP", "mUser STRING 1234", "localPort LONG " + port, "remotePort LONG " + PortOf(panel));
            }
            finally { panel.Stop(); }

            Assert.Equal(new[] { "@ 1234!V2", "@ 1234?WQD01", "@ 1234!QD01S", "@ 1234!V0", "@ 1234!V2", "@ 1234!QD02M", "@ 1234!QDxxO", "@ 1234!V0" }, received);
            Assert.Contains("toA: @*****!QD01S", log);
            Assert.DoesNotContain("@ 1234!QD", log);
        }

        // The panel answers the bridge's set-up connection (login, PC-log set-up, output status
        // with its door names, disconnect) and sends its real-time reports, one by one as they
        // happen, on the next one, which it ends once the window has closed (the bridge's report
        // reader waits for the next line until then).
        static TcpListener FakePanel(string[] doorNames, string[] reports, ManualResetEventSlim windowClosed, ManualResetEventSlim reportsEnd)
        {
            return Fake((n, c) =>
            {
                var reader = new StreamReader(c.GetStream());
                var writer = new StreamWriter(c.GetStream()) { AutoFlush = true };
                if (n > 0)
                {
                    try
                    {
                        foreach (string r in reports) { writer.WriteLine(r); Thread.Sleep(500); }
                        windowClosed.Wait(TimeSpan.FromSeconds(60));
                        c.Client.Shutdown(SocketShutdown.Send);
                        while (reader.ReadLine() != null) { }
                    }
                    finally { reportsEnd.Set(); }
                    return;
                }
                for (string line; (line = reader.ReadLine()) != null; )
                {
                    if (line.Contains("!V0")) { writer.WriteLine("+V0"); return; }
                    writer.WriteLine(line.Contains("=Zh") ? "*Zh" : line.Contains("?WQD01")
                        ? string.Concat(doorNames.Select((d, i) => "*WQD" + (i + 1).ToString("00") + "S" + d + (char)30)) : "+V2");
                }
            });
        }

        // The VMS's web port: answers the bridge's page request and closes.
        static TcpListener FakeWebPort()
        {
            return Fake((n, c) =>
            {
                c.ReceiveTimeout = 1000;
                try { c.GetStream().Read(new byte[1000], 0, 1000); } catch (IOException) { }
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\nvms\r\n");
                c.GetStream().Write(answer, 0, answer.Length);
            });
        }

        // Mode 1 with DMP against a fake panel of these doors that sends these reports, until the
        // bridge has relayed the last report (within seconds); returns the log.
        static string RunDmpBridge(string[] doors, string[] reports, string lastReport, int seconds)
        {
            ManualResetEventSlim windowClosed = new ManualResetEventSlim(), reportsEnd = new ManualResetEventSlim();
            TcpListener panel = FakePanel(doors, reports, windowClosed, reportsEnd), web = FakeWebPort();
            try
            {
                return RunBridge(readLog =>
                    {
                        Assert.True(WaitFor(() => readLog().Contains("Client to Relay: " + lastReport), seconds), readLog());
                        // Closed once the report reader is back waiting for the next line (it then
                        // prints its dot), not while it still calls into the window.
                        Assert.True(WaitFor(() => readLog().Split(new[] { "Client to Relay: " + lastReport }, StringSplitOptions.None)[1].Contains(": ."), 10), readLog());
                    },
                    () => { windowClosed.Set(); return reportsEnd.IsSet; },
                    "appMode LONG 1", "doorSys STRING DMP", "remoteMethod LONG 0", "localPort LONG " + FreePortBase(), "remotePort LONG " + PortOf(web),
                    "lstn_IPdSys STRING 127.0.0.1", "lstn_PortDSys LONG " + PortOf(panel), "lstn_AcctDSys STRING 1234", "lstn_IPBrdg STRING 127.0.0.1");
            }
            finally { panel.Stop(); web.Stop(); }
        }

        static readonly string MessagesLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VideoOS.Platform.Messages.log");

        [Fact]
        public void DmpPanelReportsBecomeVmsAlarmsNamedWithThePanelsDoors()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            string[] doors = { "Door_01 Lobby" + tag, "Door_02 Garage" + tag };
            string unknown = @"@ 1234 \Zq\" + tag;
            string[] reports = { @"@ 1234 \& 0Zj\t DON\vd1\u 5""JOHN SMITH""", @"@ 1234 \& 0Zj\t DDA\vd2\u 7""JANE DOE""", unknown };
            string log = RunDmpBridge(doors, reports, unknown, 40);

            string[] alarms = File.ReadAllLines(MessagesLog).Where(l => l.Contains(tag) && l.Contains("Server.NewAlarmCommand")).ToArray();
            Assert.Equal(2, alarms.Length);
            Assert.Contains("UNLOCK  " + doors[0] + "   JOHN SMITH", alarms[0]);
            Assert.Contains("ADMIT  " + doors[1] + "   JANE DOE", alarms[1]);
            Assert.Contains(": *Zh", log);
            Assert.DoesNotContain("via MIP: " + unknown, log);
        }

        [Fact]
        public void AnUnresolvablePanelHostIsLoggedAndTheBridgeKeepsRunning()
        {
            // Logged where the set-up connection and the report connection are dialled; the report
            // reader then starts and ends on its own.
            var failed = new System.Text.RegularExpressions.Regex(@"SocketException\(erCode:\d+\): [^\n]*no-such-panel\.invalid");
            RunBridge(readLog => Assert.True(WaitFor(() => failed.Matches(readLog()).Count == 2 && readLog().Contains("Server started."), 40), readLog()),
            () => true,
            "appMode LONG 1", "doorSys STRING DMP", "localPort LONG " + FreePortBase(), "remoteHost STRING no-such-vms.invalid", "remotePort LONG " + FreePortBase(),
            "lstn_IPdSys STRING no-such-panel.invalid", "lstn_PortDSys LONG " + FreePortBase(), "lstn_AcctDSys STRING 1234");
        }

        // Two lines in one write, read line by line ("Local reader" Read line): each goes on at once,
        // in mode 0 to the recipient (both replies come back) and in mode 1 (DMP panel reports) to the VMS.
        [Fact]
        public void LinesWrittenTogetherAreEachHandledAtOnce()
        {
            RelayTwoSmartClientLines(true);

            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            string[] reports = { @"@ 1234 \& 0Zj\t DON\vd1\u 5""JOHN SMITH""", @"@ 1234 \& 0Zj\t DDA\vd1\u 7""JANE DOE""" };
            RunDmpBridge(new[] { "Door_01 Lobby" + tag }, new[] { string.Join("\r\n", reports) }, reports[1], 20);
            Assert.Equal(2, File.ReadAllLines(MessagesLog).Count(l => l.Contains(tag) && l.Contains("Server.NewAlarmCommand")));
        }
    }
}
