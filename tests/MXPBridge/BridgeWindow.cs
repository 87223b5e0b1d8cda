using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MXPBridge;
using Xunit;

namespace Tests.MXPBridge
{
    // MXPBridge's window behind its licence check: sets what a valid key sets, then starts the window
    // the way Program.Main goes on after it (new FormMain, its title, openIniFile, Application.Run),
    // from an ini in a temporary folder that is also the working folder.
    static class BridgeWindow
    {
        internal const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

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

        // An ini of the given mode and local port, pointed at the VMS stand-in's site beside the test
        // assembly (server 127.0.0.1:8081, admin/admin), started at once.
        internal static Dictionary<string, string[]> Ini(int appMode, int localPort)
        {
            var ini = new Dictionary<string, string[]>
            {
                { "appMode", new[] { "LONG", appMode.ToString() } },
                { "localPort", new[] { "LONG", localPort.ToString() } },
                { "remoteHost", new[] { "STRING", "127.0.0.1" } },
                { "remotePort", new[] { "LONG", "8081" } },
                { "mUser", new[] { "STRING", "admin" } },
                { "mPass", new[] { "STRING", "admin" } },
                { "basicAuth", new[] { "BOOL", "True" } },
                { "autoStart", new[] { "BOOL", "True" } },
                { "autoDevMap", new[] { "BOOL", "True" } },
                { "analyMode", new[] { "LONG", "0" } },
            };
            foreach (string b in new[] { "matrixAlarm", "matrixEvent", "userCtlAlarm", "userCtlEvent", "alwaysEvent" })
                ini[b] = new[] { "BOOL", "False" };
            foreach (string s in new[] { "alarmKeys", "alarmUsers", "alarmEmails", "alarmSends", "alarmSend1sts", "alarmSendNexts", "emailSrvr",
                                         "devMapCol1", "devMapCol2", "devMapColGuid", "devMapColDBMSec", "devMapColDBEvent" })
                ini[s] = new[] { "STRING", "" };
            return ini;
        }

        // A peer on a free port of 127.0.0.1: accepts connections on a background thread and hands each
        // to serve(connection number from 0, client) on a thread of its own.
        internal static TcpListener Fake(Action<int, TcpClient> serve)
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

        internal static int PortOf(TcpListener l) { return ((IPEndPoint)l.LocalEndpoint).Port; }

        // The plug-in's connection to the bridge's port P, tried until the bridge listens (30 s).
        internal static TcpClient Dial(int port)
        {
            var plugin = new TcpClient();
            for (var end = DateTime.Now.AddSeconds(30); !plugin.Connected; Thread.Sleep(200))
                try { plugin.Connect("127.0.0.1", port); } catch (SocketException) when (DateTime.Now < end) { }
            return plugin;
        }

        internal static bool WaitFor(Func<bool> done, int seconds)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
                if (done()) return true;
            return done();
        }

        internal static T Ui<T>(FormMain f, Func<T> a) { return (T)f.Invoke(a); }

        internal static string Log(FormMain f) { return Ui(f, () => f.textBoxLog.Text); }

        // What a new process has: the bridge runs one window a process and keeps its state in statics
        // that a closed window leaves set (and a later ini seeds its missing keys from).
        internal static void AsInANewProcess()
        {
            foreach (Type t in new[] { typeof(FormMain), typeof(XRelay), typeof(iniFileMX), typeof(localSrvrTCP) })
                t.TypeInitializer.Invoke(null, null);
            Program._ApplicationClosing = false;
        }

        // Writes the ini into a new temporary folder, with the MXPBUsers.xml shipped beside
        // MXPBridge.exe, and sets what a valid licence key line sets in Program.Main; returns the folder.
        internal static string BehindTheLicence(Dictionary<string, string[]> ini)
        {
            string dir = Path.Combine(Path.GetTempPath(), "mxpbridge-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var w = new StringWriter();
            foreach (var kv in ini)
            {
                w.WriteLine(kv.Key + " :TYPE: " + kv.Value[0]);
                w.WriteLine(kv.Key + " :VALU: " + kv.Value[1]);
                w.WriteLine(kv.Key + " :INIT: " + kv.Value[1]);
            }
            File.WriteAllText(Path.Combine(dir, "im-acx.ini"), w.ToString());
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MXPBUsers.xml"), Path.Combine(dir, "MXPBUsers.xml"));
            AsInANewProcess();
            Program._thisBaseDir = dir;
            Program._invalidLicenseKey = false;
            Program._licenseKeyGenerated = 0;
            Program._appExitEarly = false;
            Program._devicesAllowed = 10;
            Program._initialLogMessage = "Maximum Device Mappings: 10" + Environment.NewLine;
            return dir;
        }

        // Starts the window from the ini behind the licence (with /A, alarmReminders), runs job on a
        // worker thread once it is shown, then closes the window, waits for the bridge's server thread
        // and service channel to end (once stopped, where given, says the peers were let go), and
        // returns the folder.
        internal static string Run(Dictionary<string, string[]> ini, Action<FormMain> job, bool alarmReminders = false, Func<bool> stopped = null)
        {
            string dir = BehindTheLicence(ini);
            if (alarmReminders) iniFileMX._appMode = 5;                                // what /A sets
            string cwd = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);

            FormMain formMain = null;
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    formMain = new FormMain();
                    Program.formMain = formMain;
                    formMain.Text = "MELRAVIA IM-ACX";
                    formMain.openIniFile(Program._inIniFileName, (iniFileMX._appMode == 5));
                    Program.USE_MIP_LOGINDIALOG = iniFileMX._mUser.CompareTo("!") < 0;
                    formMain.Shown += (s, e) => new Thread(() =>
                    {
                        try { job(formMain); }
                        catch (Exception ex) { failure = ex; }
                        formMain.BeginInvoke((Action)(() => formMain.Close()));
                    }) { IsBackground = true }.Start();
                    Application.Run(formMain);
                }
                catch (Exception ex) { failure = failure ?? ex; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            bool closed = ui.Join(TimeSpan.FromSeconds(120));
            Directory.SetCurrentDirectory(cwd);
            bool letGo = stopped == null || WaitFor(stopped, 15);
            var server = formMain == null ? null : (Thread)typeof(XRelay).GetField("_thread", Any).GetValue(formMain._xRelay);
            bool serverEnded = server == null || server.Join(TimeSpan.FromSeconds(20));
            // Lets the service channel's host thread close its host, as the window leaves it running.
            var hostThread = (Thread)typeof(WCFServer.mxWcfSrvrHost).GetField("_listening_thread", Any).GetValue(null);
            WCFServer.mxWcfSrvrHost._wcfServiceState = WCFServer.mxWcfSrvrHost._wcfServiceIsOff;
            hostThread?.Join(10000);
            // Mono's named-pipe channel leaves its wait for a client pending after the host closes, and
            // the test AppDomain unloading over that wait can crash the test host: a client ends it.
            try { using (var pipe = new NamedPipeClientStream(".", "PipeMxServer")) pipe.Connect(1000); }
            catch (Exception e) when (e is TimeoutException || e is IOException) { }
            AsInANewProcess();
            Assert.True(closed, "the window did not close (an error box?)");
            if (failure != null) throw new Exception("job failed", failure);
            Assert.True(letGo, "the bridge did not let go of its peers");
            Assert.True(serverEnded, "the server thread did not end");
            return dir;
        }
    }
}
