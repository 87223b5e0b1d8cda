using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DRAVAVEX;
using VideoOS.Platform.AccessControl.Plugin;
using Xunit;

namespace Tests.DRAVAVEX
{
    public class PluginReconnectTests
    {
        static readonly Encoding Cp1252 = Encoding.GetEncoding(1252);

        static void Until(Func<bool> done, string failure)
        {
            for (var end = DateTime.Now.AddSeconds(20); !done(); Thread.Sleep(50))
                Assert.True(DateTime.Now < end, failure);
        }

        // The bridge's side of P+1: what its sendAcmOn89(..., getResponseOn89: true) sends and reads.
        static string AskPortIn(int portIn)
        {
            using (var bridgeOn89 = new TcpClient("127.0.0.1", portIn))
            {
                bridgeOn89.ReceiveTimeout = 5000;
                var writer = new StreamWriter(bridgeOn89.GetStream(), Cp1252) { AutoFlush = true };
                writer.WriteLine("<xPro.start.TellPluginToggleTest1><xPro.stop>|");
                try { return new StreamReader(bridgeOn89.GetStream(), Cp1252).ReadLine(); }
                catch (IOException) { return null; }
            }
        }

        // Disconnect then Connect, as the event server does when the plug-in is disabled and enabled
        // or its properties change: the server goes offline and back online, the P+1 listener
        // answers again and a door command reaches the bridge on its new connection.
        [Fact]
        public void DisconnectThenConnectGoesOfflineAndComesBack()
        {
            int port = 0;
            TcpListener bridge = null;
            for (int p = 42000 + new Random().Next(15000); bridge == null; p += 2)
            {
                var portIn = new TcpListener(IPAddress.Any, p + 1);
                try { portIn.Start(); portIn.Stop(); } catch (SocketException) { continue; }
                var l = new TcpListener(IPAddress.Loopback, p);
                try { l.Start(); bridge = l; port = p; } catch (SocketException) { }
            }
            var received = new List<string>();
            string t = ((char)166).ToString();
            new Thread(() =>
            {
                try
                {
                    for (int connection = 1; ; connection++)
                        using (TcpClient plugin = bridge.AcceptTcpClient())
                        {
                            var reader = new StreamReader(plugin.GetStream(), Cp1252);
                            var writer = new StreamWriter(plugin.GetStream(), Cp1252) { AutoFlush = true };
                            for (string line; (line = reader.ReadLine()) != null;)
                            {
                                lock (received) received.Add(connection + " " + line);
                                if (line == "<reqDoorCtrlrs>|")
                                    writer.WriteLine("<xPro.start><Site" + t + "Crystal Matrix><xPro.stop>|");
                                if (line == "<reqDoors>|")
                                    writer.WriteLine("<xPro.start><Site" + t + "Site" + t + "Front Area" + t + "Front Area" + t + "Front" + t + "Front" + t + "CLOSED" + t + "NORMAL><xPro.stop>|");
                                if (line == "<reqUsers>|")
                                    writer.WriteLine("<xPro.start.reqUsers><xPro.stop>|");
                            }
                        }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();

            var definition = new MXPBridgeACPluginDefinition();
            definition.Init();
            ACPlugin acPlugin = definition.ACPlugins.Single();
            acPlugin.Init();
            var properties = new[] { new ACProperty("Address", "127.0.0.1"), new ACProperty("Port", port.ToString()) };
            ACSystem system = acPlugin.GenerateAccessControlSystem();
            system.Init(null);
            var serverStates = new List<string>();
            system.StateManager.StatesChanged += states =>
            {
                lock (serverStates) serverStates.AddRange(states.Select(s => s.ToString()).Where(s => s.Contains("Server")));
            };
            Func<string> lastServerState = () => { lock (serverStates) return serverStates.LastOrDefault() ?? ""; };
            system.SetProperties(properties);
            try
            {
                system.ConfigurationManager.FetchConfiguration();
                system.ConnectionManager.Connect();
                Assert.Equal("DOES_TestDeny", AskPortIn(port + 1));
                Until(() => lastServerState().Contains("ServerConnected"), "not online: " + lastServerState());

                system.ConnectionManager.Disconnect();
                Assert.Contains("ServerConnectionFailed", lastServerState());

                system.SetProperties(properties);
                system.ConnectionManager.Connect();
                Assert.Equal("DOESNT_TestDeny", AskPortIn(port + 1));
                Until(() => lastServerState().Contains("ServerConnected"), "not online again: " + lastServerState());
                system.CommandManager.ExecuteCommand("Front Area", "Unlock");
                Until(() => { lock (received) return received.Contains("2 <LOGON><u><p>|<UNLOCK><Front>|"); },
                    "no command on the new connection: " + string.Join(" / ", received));
            }
            finally
            {
                system.ConnectionManager.Disconnect();
                system.Close();
                bridge.Stop();
            }
        }
    }
}
