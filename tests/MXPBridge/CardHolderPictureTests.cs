using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DRAVAVEX;
using MXPBridge;
using Xunit;
using static Tests.MXPBridge.BridgeWindow;

namespace Tests.MXPBridge
{
    public class CardHolderPictureTests
    {
        // Behind the licence check (BridgeWindow), in mode 2 with an image folder and
        // a listener in PANRServ's place: the plug-in's reqUser1 on port P gives the holder's
        // picture path, and the plug-in's service-channel client fetches that photo from P+2.
        [Fact]
        public void HolderPhotoComesThroughTheServiceChannel()
        {
            string images = Path.Combine(Path.GetTempPath(), "mxpbridge-images-" + Guid.NewGuid().ToString("N"));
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

            int port = FreePortBase();
            var ini = Ini(2, port);
            ini["acListenPort"] = new[] { "LONG", FreePortBase().ToString() };
            ini["remotePort"] = new[] { "LONG", ((IPEndPoint)panrServ.LocalEndpoint).Port.ToString() };
            ini["mUser"] = new[] { "STRING", "mx" };
            ini["mPass"] = new[] { "STRING", "mxpass" };
            ini["ImgPath"] = new[] { "STRING", images };
            string reply = null;
            Size? pictureSize = null;
            try
            {
                Run(ini, formMain =>
                {
                    using (TcpClient plugin = Dial(port))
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
                });
            }
            finally { panrServ.Stop(); }
            Assert.Equal(new Size(40, 30), pictureSize);
            // The service's stream form of the same photo.
            using (Stream stream = new WCFServer.mxWcfServer().mxImageStreamFromFile(Path.Combine(images, "86.jpg")))
            using (var picture = Image.FromStream(stream))
                Assert.Equal(new Size(40, 30), picture.Size);
            Assert.Contains("`Hanna`Holder`" + Path.Combine(images, "86.jpg") + "`", reply);
            try { Directory.Delete(images, true); } catch (IOException) { }
        }
    }
}
