using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DRAVAVEX;
using MXPBridge;
using Xunit;

namespace Tests.MXPBridge
{
    public class CardHolderPictureTests
    {
        // Behind the licence check (as in FormMainWindowTests), in mode 2 with an image folder and
        // a listener in PANRServ's place: the plug-in's reqUser1 on port P gives the holder's
        // picture path, and the plug-in's service-channel client fetches that photo from P+2.
        [Fact]
        public void HolderPhotoComesThroughTheServiceChannel()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mxpbridge-picture-" + Guid.NewGuid().ToString("N"));
            string images = Path.Combine(dir, "images");
            Directory.CreateDirectory(images);
            using (var photo = new Bitmap(40, 30)) photo.Save(Path.Combine(images, "86.jpg"), ImageFormat.Jpeg);

            var panrServ = new TcpListener(IPAddress.Loopback, 0);
            panrServ.Start();
            new Thread(() =>
            {
                try
                {
                    for (;;)
                        using (TcpClient bridge = panrServ.AcceptTcpClient())
                        {
                            var reader = new StreamReader(bridge.GetStream());
                            var writer = new StreamWriter(bridge.GetStream()) { AutoFlush = true };
                            for (string line; (line = reader.ReadLine()) != null;)
                                writer.Write("<12/14/26><0:0:0><LOGON ACCEPTED>||" + (line.Contains("<QUERY><IDFILE><86>")
                                    ? "<12/14/26><0:0:0><IDFILE><Holder><Hanna><><86><?><><><><><><><><><><><><><><><><><><><><><>|<END IDFILE>|<ACK>|"
                                    : line.Contains("<QUERY><IDFILE IMAGES><86>") ? "<12/14/26><0:0:0><IDFILE IMAGES><86><86.jpg><><><><><><><><>|<END IDFILE>|<ACK>|" : "<ACK>|"));
                        }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();

            int port = FormMainWindowTests.FreePortBase();
            var ini = new StringWriter();
            FormMainWindowTests.IniLine(ini, "appMode", "LONG", "2", "2");
            FormMainWindowTests.IniLine(ini, "autoStart", "BOOL", "True", "True");
            FormMainWindowTests.IniLine(ini, "localPort", "LONG", port.ToString(), "85");
            FormMainWindowTests.IniLine(ini, "acListenPort", "LONG", FormMainWindowTests.FreePortBase().ToString(), "1225");
            FormMainWindowTests.IniLine(ini, "remoteHost", "STRING", "127.0.0.1", "127.0.0.1");
            FormMainWindowTests.IniLine(ini, "remotePort", "LONG", ((IPEndPoint)panrServ.LocalEndpoint).Port.ToString(), "7101");
            FormMainWindowTests.IniLine(ini, "mUser", "STRING", "mx", "");
            FormMainWindowTests.IniLine(ini, "mPass", "STRING", "mxpass", "");
            FormMainWindowTests.IniLine(ini, "ImgPath", "STRING", images, "");
            foreach (string b in new[] { "matrixAlarm", "matrixEvent", "userCtlAlarm", "userCtlEvent", "alwaysEvent" })
                FormMainWindowTests.IniLine(ini, b, "BOOL", "False", "False");
            foreach (string v in new[] { "alarmKeys", "alarmUsers", "alarmEmails", "alarmSends", "alarmSend1sts", "alarmSendNexts", "emailSrvr" })
                FormMainWindowTests.IniLine(ini, v, "STRING", "", "");
            File.WriteAllText(Path.Combine(dir, "im-acx.ini"), ini.ToString());

            Program._thisBaseDir = dir;
            Program._invalidLicenseKey = false;
            Program._licenseKeyGenerated = 0;
            Program._appExitEarly = false;
            Program._devicesAllowed = 10;
            FormMainWindowTests.AsInANewProcess();
            string reply = null;
            Size? pictureSize = null;
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    var formMain = new FormMain();
                    Program.formMain = formMain;
                    formMain.openIniFile(Program._inIniFileName, false);
                    formMain.Shown += (s, e) => new Thread(() =>
                    {
                        try
                        {
                            var plugin = new TcpClient();
                            for (var end = DateTime.Now.AddSeconds(30); !plugin.Connected; Thread.Sleep(200))
                                try { plugin.Connect("127.0.0.1", port); } catch (SocketException) when (DateTime.Now < end) { }
                            using (plugin)
                            {
                                plugin.ReceiveTimeout = 20000;
                                var writer = new StreamWriter(plugin.GetStream(), Encoding.GetEncoding(1252)) { AutoFlush = true };
                                writer.WriteLine("<reqUser1><86>|");
                                reply = new StreamReader(plugin.GetStream(), Encoding.GetEncoding(1252)).ReadLine();
                            }
                            string picPath = reply.Split('`')[3];
                            var getImageFromMX = typeof(MXPBridgeACPluginDefinition).Assembly.GetType("DRAVAVEX.Plugin.mxWfcClient")
                                .GetMethod("getImageFromMX", new[] { typeof(string), typeof(string), typeof(int), typeof(string) });
                            using (var picture = (Image)getImageFromMX.Invoke(null, new object[] { picPath, "127.0.0.1", port + 2, "Holder, Hanna" }))
                                pictureSize = picture.Size;
                        }
                        catch (Exception ex) { failure = ex; }
                        formMain.Invoke((Action)formMain.Close);
                    }) { IsBackground = true }.Start();
                    Application.Run(formMain);
                }
                catch (Exception ex) { failure = failure ?? ex; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(90)), "the window did not close");
            FormMainWindowTests.StopServiceChannel();
            panrServ.Stop();
            Assert.Null(failure);
            Assert.Equal(new Size(40, 30), pictureSize);
            Assert.Contains("`Hanna`Holder`" + Path.Combine(images, "86.jpg") + "`", reply);
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }
}
