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

namespace Tests.MXPBridge
{
    // The Smart-Client relay (mode 0) and the DMP panel paths (mode 1 with doorSys DMP), each run
    // behind the licence check as FormMainWindowTests does, against fakes on free ports of
    // 127.0.0.1 written from what the bridge sends and expects.
    public class SmartClientAndDmpTests
    {
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // What a new process has: the bridge runs one window a process and keeps its state in
        // statics that a closed window leaves set (and a later ini seeds its missing keys from).
        static void FreshProcessState()
        {
            foreach (Type t in new[] { typeof(FormMain), typeof(XRelay), typeof(iniFileMX), typeof(localSrvrTCP) })
                t.TypeInitializer.Invoke(null, null);
            Program._ApplicationClosing = false;
        }

        static bool WaitFor(Func<bool> condition, int seconds)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
                if (condition()) return true;
            return condition();
        }

        // Starts the bridge from an ini of the given settings ("name TYPE value") in a temporary
        // folder as Program.Main does after a valid key, runs whileRunning(log reader) once the
        // window is shown, closes it and waits for its threads; returns the status log.
        static string RunBridge(Action<Func<string>> whileRunning, Func<bool> stopped, params string[] settings)
        {
            string dir = Path.Combine(Path.GetTempPath(), "mxpbridge-dmp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var values = new Dictionary<string, string[]>();
            var defaults = new[] { "autoStart BOOL True", "localRcvWhen LONG 0", "remoteHost STRING 127.0.0.1" }
                .Concat(new[] { "matrixAlarm", "matrixEvent", "userCtlAlarm", "userCtlEvent", "alwaysEvent" }.Select(b => b + " BOOL False"))
                .Concat(new[] { "alarmKeys", "alarmUsers", "alarmEmails", "alarmSends", "alarmSend1sts", "alarmSendNexts", "emailSrvr" }.Select(k => k + " STRING "));
            foreach (string s in defaults.Concat(settings))
                values[s.Split(' ')[0]] = s.Split(new[] { ' ' }, 3);
            var ini = new StringBuilder();
            foreach (string[] p in values.Values)
                ini.AppendLine(p[0] + " :TYPE: " + p[1]).AppendLine(p[0] + " :VALU: " + p[2]).AppendLine(p[0] + " :INIT: " + p[2]);
            File.WriteAllText(Path.Combine(dir, "im-acx.ini"), ini.ToString());
            FreshProcessState();
            Program._thisBaseDir = dir;
            Program._invalidLicenseKey = false;
            Program._licenseKeyGenerated = 0;
            Program._appExitEarly = false;
            Program._devicesAllowed = 10;
            Program._initialLogMessage = "Maximum Device Mappings: 10" + Environment.NewLine;

            FormMain formMain = null;
            Exception failure = null;
            var shown = new ManualResetEventSlim();
            var ui = new Thread(() =>
            {
                try
                {
                    formMain = new FormMain();
                    Program.formMain = formMain;
                    formMain.Text = "MELRAVIA IM-ACX";
                    formMain.openIniFile(Program._inIniFileName, false);
                    Program.USE_MIP_LOGINDIALOG = iniFileMX._mUser.CompareTo("!") < 0;
                    formMain.Shown += (s, e) => shown.Set();
                    Application.Run(formMain);
                }
                catch (Exception ex) { failure = ex; shown.Set(); }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            string log = null;
            try
            {
                Assert.True(shown.Wait(TimeSpan.FromSeconds(60)), "the window did not open");
                Assert.Null(failure);
                Func<string> readLog = () => (string)formMain.Invoke((Func<string>)(() => formMain.textBoxLog.Text));
                whileRunning(readLog);
                log = readLog();
            }
            finally
            {
                if (formMain != null && formMain.IsHandleCreated) formMain.Invoke((Action)(() => formMain.Close()));
                bool closed = ui.Join(TimeSpan.FromSeconds(30));
                bool letGo = WaitFor(stopped, 15);
                // Before the statics are reset. A relay thread caught in a call to the window as
                // it closed stays there (background, as in the program, whose process then ends).
                ((Thread)typeof(XRelay).GetField("_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(formMain._xRelay)).Join(TimeSpan.FromSeconds(5));
                FreshProcessState();
                try { Directory.Delete(dir, true); } catch (IOException) { }
                Assert.True(closed, "the window did not close");
                Assert.True(letGo, "the bridge did not let go of its peers");
            }
            Assert.Null(failure);
            return log;
        }

        // Accepts connections on a background thread and hands each to serve(connection number, client).
        static TcpListener Fake(Action<int, TcpClient> serve)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    for (int n = 0; ; n++)
                    {
                        TcpClient c = listener.AcceptTcpClient();
                        int k = n;
                        new Thread(() => { try { using (c) serve(k, c); } catch (Exception) { } }) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static int PortOf(TcpListener l) { return ((IPEndPoint)l.LocalEndpoint).Port; }

        [Fact]
        public void SmartClientLinesGoToTheRecipientAndItsRepliesComeBack()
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
            int port = FreePort();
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
                        foreach (string line in lines)
                        {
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

        [Fact]
        public void DmpPanelReportsBecomeVmsAlarmsNamedWithThePanelsDoors()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            string[] doors = { "Door_01 Lobby" + tag, "Door_02 Garage" + tag };
            string unknown = @"@ 1234 \Zq\" + tag;
            string[] reports = { @"@ 1234 \& 0Zj\t DON\vd1\u 5""JOHN SMITH""", @"@ 1234 \& 0Zj\t DDA\vd2\u 7""JANE DOE""", unknown };
            ManualResetEventSlim windowClosed = new ManualResetEventSlim(), reportsEnd = new ManualResetEventSlim();
            TcpListener panel = FakePanel(doors, reports, windowClosed, reportsEnd), web = FakeWebPort();
            string messagesLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VideoOS.Platform.Messages.log");
            string log;
            try
            {
                log = RunBridge(readLog =>
                    {
                        Assert.True(WaitFor(() => readLog().Contains("Client to Relay: " + unknown), 40), readLog());
                        // Closed once the report reader is back waiting for the next line (it then
                        // prints its dot), not while it still calls into the window.
                        Assert.True(WaitFor(() => readLog().Split(new[] { "Client to Relay: " + unknown }, StringSplitOptions.None)[1].Contains(": ."), 10), readLog());
                    },
                    () => { windowClosed.Set(); return reportsEnd.IsSet; },
                    "appMode LONG 1", "doorSys STRING DMP", "remoteMethod LONG 0", "localPort LONG " + FreePort(), "remotePort LONG " + PortOf(web),
                    "lstn_IPdSys STRING 127.0.0.1", "lstn_PortDSys LONG " + PortOf(panel), "lstn_AcctDSys STRING 1234", "lstn_IPBrdg STRING 127.0.0.1");
            }
            finally { panel.Stop(); web.Stop(); }

            string[] alarms = File.ReadAllLines(messagesLog).Where(l => l.Contains(tag) && l.Contains("Server.NewAlarmCommand")).ToArray();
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
            "appMode LONG 1", "doorSys STRING DMP", "localPort LONG " + FreePort(), "remoteHost STRING no-such-vms.invalid", "remotePort LONG " + FreePort(),
            "lstn_IPdSys STRING no-such-panel.invalid", "lstn_PortDSys LONG " + FreePort(), "lstn_AcctDSys STRING 1234");
        }
    }
}
