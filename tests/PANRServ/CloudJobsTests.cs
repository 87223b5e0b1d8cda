using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Melravia.PureAccess.ADPod.Entity.PureAccess;
using Melravia.PureAccess.ADPod.Entity.StompProtocol;
using Newtonsoft.Json;
using PANRServ;
using PANRServ.PaBasic;
using PANRServ.PaSrvrConn;
using Xunit;

namespace PANRServTests
{
    // PANRServ started by its Program.Main (on a thread of its own) with its settings
    // pointed at the cloud's stand-in, which is started here (Mono is told to trust its certificate),
    // and a listener on the Output port in MXPBridge's place.
    public sealed class PanrServAgainstStandIn : IDisposable
    {
        static readonly Encoding Cp1252 = Encoding.GetEncoding(1252);
        public readonly string ImageDir = Path.Combine(Path.GetTempPath(), "panrserv-" + Guid.NewGuid().ToString("N"));
        readonly string xdgDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        readonly ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(FrmMain).Assembly
            .GetType("PANRServ.Properties.Settings").GetProperty("Default").GetValue(null);
        readonly Dictionary<string, object> settingsBefore = new Dictionary<string, object>();
        readonly List<string> cloudSaid = new List<string>();
        readonly StringBuilder received = new StringBuilder();
        readonly TcpListener output = new TcpListener(IPAddress.Loopback, 0);
        readonly string bin;
        Process cloud;
        Thread ui;
        readonly int cloudPort = FreePort(), inputPort = FreePort();

        public PanrServAgainstStandIn()
        {
            FrmMain._appClosing = false;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Bridge.sln"))) root = Path.GetDirectoryName(root);
            string project = Path.Combine(root, "stubs", "PureAccessServer");
            bin = Path.Combine(project, "bin", "Debug", "net10.0");
            if (!File.Exists(Path.Combine(bin, "PureAccessServer.dll")))
                Process.Start(new ProcessStartInfo(Dotnet, "build \"" + project + "\"") { UseShellExecute = false }).WaitForExit();
            try { StartCloud(); Start(); }
            catch (Exception) { Dispose(); throw; }
        }

        static string Dotnet => Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";

        // The stand-in on its port; what it says from then on is what CloudSaid looks in.
        public void StartCloud()
        {
            lock (cloudSaid) cloudSaid.Clear();
            cloud = Process.Start(new ProcessStartInfo(Dotnet, $"\"{Path.Combine(bin, "PureAccessServer.dll")}\" --port {cloudPort}")
                { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            cloud.OutputDataReceived += (s, e) => { if (e.Data != null) lock (cloudSaid) cloudSaid.Add(e.Data); };
            cloud.BeginOutputReadLine();
            Until(() => CloudSaid("PureAccessServer (stand-in) on"), () => "the stand-in did not start");
        }

        public void StopCloud()
        {
            cloud.Kill();
            cloud.WaitForExit();
        }

        void Start()
        {
            // cert-sync --user makes the user's trust store hold the given list; when it replaces a
            // certificate of the same name (localhost) the store is left empty, and a second run adds it.
            for (int i = 0; i < 2; i++)
                Process.Start(new ProcessStartInfo("cert-sync", "--user \"" + Path.Combine(bin, "PureAccessServer.crt") + "\"") { UseShellExecute = false }).WaitForExit();

            output.Start();
            new Thread(() =>
            {
                try
                {
                    for (;;)
                        using (var peer = output.AcceptTcpClient())
                        {
                            var buffer = new byte[65536];
                            for (int n; (n = peer.GetStream().Read(buffer, 0, buffer.Length)) > 0;)
                                lock (received) received.Append(Cp1252.GetString(buffer, 0, n));
                        }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();

            // What the Configuration tab would save (the tenant id is left empty, as on a first start).
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(ImageDir, "xdg"));
            Directory.CreateDirectory(ImageDir);
            Set("PureAccessUrl", "https://127.0.0.1:" + cloudPort);
            Set("PureAccessUserName", "panrserv");
            Set("PureAccessPassword", "panrserv-pass");
            Set("LockXSecondsAfterAdmit", "4");
            Set("MilestoneInputPort", inputPort.ToString());
            Set("MilestoneInputUser", "mx");
            Set("MilestoneInputPass", "mxpass");
            Set("MilestoneInputImagePath", ImageDir);
            Set("ImacxOutputPort", ((IPEndPoint)output.LocalEndpoint).Port.ToString());

            ui = new Thread(() => typeof(FrmMain).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Until(() => CloudSaid("STOMP SUBSCRIBE id:tenant-status-"), () => "PANRServ did not subscribe to the cloud's events; the stand-in said: " + string.Join(" / ", cloudSaid));
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        void Set(string name, string value)
        {
            settingsBefore[name] = settings[name];
            settings[name] = value;
        }

        public static void Until(Func<bool> done, Func<string> failure, int seconds = 90)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); !done(); Thread.Sleep(50))
                if (DateTime.Now > end) throw new TimeoutException(failure());
        }

        public bool CloudSaid(string part)
        {
            lock (cloudSaid) return cloudSaid.Any(line => line.Contains(part));
        }

        // A JSON line typed on the stand-in's standard input.
        public void TypeLine(string line) => cloud.StandardInput.WriteLine(line);

        public string Cloud(string path, string putBody = null)
        {
            using (var web = new WebClient())
            {
                web.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("panrserv:panrserv-pass"));
                web.Headers[HttpRequestHeader.ContentType] = "application/json";
                return putBody == null ? web.DownloadString("https://127.0.0.1:" + cloudPort + path) : web.UploadString("https://127.0.0.1:" + cloudPort + path, "PUT", putBody);
            }
        }

        public int OutputLength { get { lock (received) return received.Length; } }

        // What arrived on the Output port (from the given length on), once it holds the pattern.
        public string Output(string pattern, int from = 0)
        {
            Until(() => { lock (received) return Regex.IsMatch(received.ToString(from, received.Length - from), pattern); }, () => "no " + pattern + " on the Output port in: " + received, 60);
            lock (received) return received.ToString();
        }

        public bool Logged(string part)
        {
            var form = FrmMain.PanrServForm;
            return (bool)form.Invoke((Func<bool>)(() => form.textBoxLog.Text.Contains(part)));
        }

        // One Basic Input connection: the message, then the reply until <ACK>| or <?>|.
        public string Ask(string message)
        {
            using (var client = new TcpClient("127.0.0.1", inputPort))
            {
                var stream = client.GetStream();
                stream.ReadTimeout = 60000;
                byte[] bytes = Cp1252.GetBytes(message), buffer = new byte[65536];
                stream.Write(bytes, 0, bytes.Length);
                string reply = "";
                for (int n; !reply.EndsWith("<ACK>|") && !reply.EndsWith("<?>|") && (n = stream.Read(buffer, 0, buffer.Length)) > 0;)
                    reply += Cp1252.GetString(buffer, 0, n);
                return reply;
            }
        }

        public void Dispose()
        {
            var form = FrmMain.PanrServForm;
            if (form != null && form.IsHandleCreated) form.Invoke((MethodInvoker)form.Close);
            ui?.Join(TimeSpan.FromSeconds(60));
            FrmMain._formLoadComplete = false;    // as before any window loaded, for the other PANRServ tests
            try { cloud?.Kill(); } catch (InvalidOperationException) { }
            output.Stop();
            foreach (var setting in settingsBefore) settings[setting.Key] = setting.Value;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdgDataHome);
            try { Directory.Delete(ImageDir, true); } catch (IOException) { }
        }
    }

    // One PANRServ a test process: the job tests and the tabs' cloud tests share it.
    [CollectionDefinition("cloud")]
    public class CloudCollection : ICollectionFixture<PanrServAgainstStandIn> { }

    [Collection("cloud")]
    public class CloudJobsTests
    {
        const string Logon = "<LOGON><mx><mxpass>|";
        readonly PanrServAgainstStandIn panrServ;

        public CloudJobsTests(PanrServAgainstStandIn panrServ) { this.panrServ = panrServ; }

        // A door command and a typed alert come from the cloud's websocket, subscribed with
        // the tenant fetched from the cloud, and go out as tagged lines; the NORMAL RESET follows the
        // ADMIT after the saved 4 seconds (not the default 3).
        [Fact]
        public void Cloud_events_reach_the_output_port_as_tagged_lines()
        {
            Assert.True(panrServ.CloudSaid("STOMP SUBSCRIBE id:tenant-activity-7 destination:/topic/tenant-7-access-points-activity"));
            panrServ.Cloud("/api/v2/accesspoints/commands", "[{\"id\":12,\"command\":\"admit\"}]");
            panrServ.Output(@"<ADMIT><Garage><Remote Unlock><PANRServ Installer><501><501\.jpg>\|");
            var admitted = DateTime.Now;
            panrServ.Output(@"<ADMIT><Garage>.*<NORMAL( RESET)?><Garage><>\|");
            Assert.True(DateTime.Now - admitted > TimeSpan.FromSeconds(3.5));

            panrServ.TypeLine("{\"topic\":\"access-points-alert\",\"body\":{\"AccessPointId\":12,\"TenantId\":7,\"Type\":{\"Name\":\"Tamper\",\"Value\":\"TAMPER\"}}}");
            panrServ.Output(@"<TAMPER><Garage>\|");
        }

        // After the cloud was away: the websocket session runs again (a failed connect waits the
        // code's 30 s first), the tenant, unknown as before a first fetch and not to be had while the
        // cloud is down, is fetched again, and the events and the lock reset flow as before.
        [Fact]
        public void After_the_cloud_was_away_the_tenant_is_fetched_again_and_events_flow()
        {
            TcpClientThreadClass._tenantId = "";
            TcpClientThreadClass._userId_onLastLogin = "?";
            panrServ.StopCloud();
            PanrServAgainstStandIn.Until(() => panrServ.Logged("MAY-NEED-ATTENTION: GetTenant() Failed"), () => "no failed tenant fetch while the cloud was away");
            panrServ.StartCloud();
            PanrServAgainstStandIn.Until(() => panrServ.CloudSaid("STOMP SUBSCRIBE id:tenant-status-7"), () => "PANRServ did not subscribe to tenant 7 again");
            int from = panrServ.OutputLength;
            panrServ.Cloud("/api/v2/accesspoints/commands", "[{\"id\":11,\"command\":\"admit\"}]");
            panrServ.Output(@"<ADMIT><Main><Remote Unlock>[^|]*\|.*<NORMAL( RESET)?><Main><>\|", from);
        }

        // MXPBridge's queries and door commands, answered from the cloud. The ADMIT comes
        // before any door query, so the door is not yet in PANRServ's door cache.
        [Fact]
        public void Basic_input_queries_and_commands_are_answered_from_the_cloud()
        {
            Assert.Equal("<ACK>|", panrServ.Ask(Logon + "<ADMIT><Main>|"));
            Assert.Contains("\"LastCommand\":\"admit\"", panrServ.Cloud("/api/v2/accesspoints/11"));

            Assert.Matches(@"<DOORSTATUS><Main><CLOSED><NORMAL><AREA><COMMON>\|.*<DOORSTATUS><Garage>.*<END DOORSTATUS>\|<ACK>\|$", panrServ.Ask(Logon + "<QUERY><ALL DOORS>|"));
            Assert.Matches(@"<ALL IDFILE><86>\|.*<ALL IDFILE><87>\|<END IDFILE>\|<ACK>\|$", panrServ.Ask(Logon + "<QUERY><ALL IDFILE>|"));
            Assert.Matches(@"<IDFILE IMAGES><86><86\.jpg>.*<END IDFILE>\|<ACK>\|$", panrServ.Ask(Logon + "<QUERY><IDFILE IMAGES><86>|"));
            Assert.True(File.Exists(Path.Combine(panrServ.ImageDir, "86.jpg")));
        }

        // ALL USERWITHIMAGE: it fetches from the cloud only the users whose photo is not yet in
        // the image folder, and answers with their records.
        [Fact]
        public void All_users_with_image_fetches_only_the_missing_photos()
        {
            File.WriteAllBytes(Path.Combine(panrServ.ImageDir, "86.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
            File.Delete(Path.Combine(panrServ.ImageDir, "87.jpg"));
            string reply = panrServ.Ask(Logon + "<QUERY><ALL USERWITHIMAGE>|");
            Assert.Matches(@"<ALL USERWITHIMAGE><[^<>]*><[^<>]*><><87><[^<>]*87\.jpg>\|<END ALL USERWITHIMAGE>\|<ACK>\|$", reply);
            Assert.DoesNotContain("<86>", reply);
            Assert.True(panrServ.CloudSaid("GET /api/v2/users?includeImages=True&limit=50&userIds=87&offset=0"));
            Assert.True(File.Exists(Path.Combine(panrServ.ImageDir, "87.jpg")));
        }

        [Fact]
        public void A_door_the_cloud_does_not_have_is_answered_with_a_question_mark()
        {
            Assert.Equal("<?>|", panrServ.Ask(Logon + "<ADMIT><Nowhere>|"));
        }

        // The LOGON segment decides: the user in any case, the password exactly as set. A message
        // that fails it is only logged, not answered.
        [Fact]
        public void A_wrong_basic_password_fails_the_logon_check()
        {
            Assert.False(thBasicInput.basicInput_verifyUserAndPass("<LOGON><mx><MXPASS>|<QUERY><ALL DOORS>|", 4, out _));
            Assert.True(thBasicInput.basicInput_verifyUserAndPass("<LOGON><MX><mxpass>|<QUERY><ALL DOORS>|", 4, out string logged));
            Assert.Equal("<LOGON><MX><***>|<QUERY><ALL DOORS>|", logged);
        }

        // The frame the websocket hands to OnMessage: the destination picks the handler, the body
        // is the event's JSON with the frame's NUL end taken off.
        [Fact]
        public void A_stomp_message_frame_gives_its_destination_and_json_body()
        {
            var frame = new StompMessageSerializer().Deserialize("MESSAGE\nsubscription:tenant-alert-7\nmessage-id:3\n" +
                "destination:/topic/tenant-7-access-points-alert\ncontent-type:application/json\n\n{\"AccessPointId\":12,\"Type\":{\"Name\":\"Tamper\"}}\0");
            Assert.Equal("MESSAGE", frame.Command);
            Assert.Equal("/topic/tenant-7-access-points-alert", frame.Headers["destination"]);
            Assert.Equal("Tamper", JsonConvert.DeserializeObject<Alert>(frame.Body).Type.Name);
        }
    }
}
