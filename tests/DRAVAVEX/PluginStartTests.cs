using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DRAVAVEX;
using VideoOS.Platform.AccessControl.Plugin;
using Xunit;

namespace Tests.DRAVAVEX
{
    public class PluginStartTests
    {
        // The plug-in started through its definition as PluginHost drives it, against a bridge that
        // answers reqDoorCtrlrs and reqDoors in the bridge's own field format.
        [Fact]
        public async Task StartsThroughTheDefinitionAndTakesTheBridgesConfiguration()
        {
            var bridge = new TcpListener(IPAddress.Loopback, 0);
            bridge.Start();
            int port = ((IPEndPoint)bridge.LocalEndpoint).Port;
            string t = ((char)166).ToString();
            Task answers = Task.Run(() =>
            {
                using (TcpClient plugin = bridge.AcceptTcpClient())
                {
                    var reader = new StreamReader(plugin.GetStream(), Encoding.GetEncoding(1252));
                    var writer = new StreamWriter(plugin.GetStream(), Encoding.GetEncoding(1252)) { AutoFlush = true };
                    Assert.Equal("<reqDoorCtrlrs>|", reader.ReadLine());
                    writer.WriteLine("<xPro.start><Site" + t + "Crystal Matrix><xPro.stop>|");
                    Assert.Equal("<reqDoors>|", reader.ReadLine());
                    writer.WriteLine("<xPro.start><Site" + t + "Site" + t + "Front Area" + t + "Front Area" + t + "Front" + t + "Front" + t + "CLOSED" + t + "NORMAL><xPro.stop>|");
                    reader.ReadLine();
                }
            });

            var definition = new MXPBridgeACPluginDefinition();
            definition.Init();
            ACPlugin acPlugin = definition.ACPlugins.Single();
            acPlugin.Init();
            List<ACPropertyDefinition> definitions = acPlugin.GetPropertyDefinitions().ToList();
            Assert.Equal(new[] { "Address", "Port", "User", "Pass", "AccessMgmtAddr" }, definitions.Select(d => d.Key));
            Assert.Equal(4, acPlugin.GetIcons().Count());
            Assert.Equal("Address: Server Address cannot be empty.", acPlugin.ValidateProperties(new[] { new ACProperty("Address", " ") }).ToString());

            var properties = new[] { new ACProperty("Address", "127.0.0.1"), new ACProperty("Port", port.ToString()) };
            ACSystem system = acPlugin.GenerateAccessControlSystem();
            system.Init(null);
            system.SetProperties(properties);
            try
            {
                ACConfiguration configuration = system.ConfigurationManager.FetchConfiguration();
                Assert.Equal(new[] { "Server Server (MXPBridge)", "DoorController Site (Crystal Matrix) in Server", "Door Front Area (Front Area) in Site", "AccessPoint Front (Front) in Front Area" },
                    configuration.Elements.Select(e => e.ToString()));
                Assert.Equal("Front Area: DoorUnknown, Unknown [DoorUnknown]", system.StateManager.GetStates(new[] { "Front Area", "Nowhere" }).Single().ToString());
            }
            finally
            {
                system.ConnectionManager.Disconnect();
                system.Close();
                bridge.Stop();
            }
            await answers;
        }
    }
}
