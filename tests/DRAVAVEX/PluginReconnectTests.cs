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

        // A fake bridge on P (P+1 left free for the plug-in's listener) that answers the plug-in's
        // configuration requests and keeps each line it gets with its connection's number, and the
        // plug-in started against it as PluginHost starts it; watch sees the system before its properties are set.
        static ACSystem StartPluginAgainstFakeBridge(List<string> received, Action<ACSystem> watch, out int port, out TcpListener bridge, out ACProperty[] properties)
        {
            port = 0;
            bridge = null;
            for (int p = 42000 + new Random().Next(15000); bridge == null; p += 2)
            {
                var portIn = new TcpListener(IPAddress.Any, p + 1);
                try { portIn.Start(); portIn.Stop(); } catch (SocketException) { continue; }
                var l = new TcpListener(IPAddress.Loopback, p);
                try { l.Start(); bridge = l; port = p; } catch (SocketException) { }
            }
            TcpListener listener = bridge;
            string t = ((char)166).ToString();
            new Thread(() =>
            {
                try
                {
                    for (int connection = 1; ; connection++)
                        using (TcpClient plugin = listener.AcceptTcpClient())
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
                                    writer.WriteLine("<xPro.start.reqUsers><7`Ann`Lee><8`Bob`Ray`><xPro.stop>|");
                            }
                        }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();

            var definition = new MXPBridgeACPluginDefinition();
            definition.Init();
            ACPlugin acPlugin = definition.ACPlugins.Single();
            acPlugin.Init();
            properties = new[] { new ACProperty("Address", "127.0.0.1"), new ACProperty("Port", port.ToString()) };
            ACSystem system = acPlugin.GenerateAccessControlSystem();
            system.Init(null);
            watch(system);
            system.SetProperties(properties);
            system.ConfigurationManager.FetchConfiguration();
            system.ConnectionManager.Connect();
            return system;
        }

        // Disconnect then Connect, as the event server does when the plug-in is disabled and enabled
        // or its properties change: the server goes offline and back online, the P+1 listener
        // answers again and a door command reaches the bridge on its new connection.
        [Fact]
        public void DisconnectThenConnectGoesOfflineAndComesBack()
        {
            var received = new List<string>();
            var serverStates = new List<string>();
            ACSystem system = StartPluginAgainstFakeBridge(received, s => s.StateManager.StatesChanged += states =>
            {
                lock (serverStates) serverStates.AddRange(states.Select(st => st.ToString()).Where(st => st.Contains("Server")));
            }, out int port, out TcpListener bridge, out ACProperty[] properties);
            Func<string> lastServerState = () => { lock (serverStates) return serverStates.LastOrDefault() ?? ""; };
            try
            {
                Assert.Equal("DOES_TestDeny", AskPortIn(port + 1));
                Until(() => lastServerState().Contains("ServerConnected"), "not online: " + lastServerState());
                // All the bridge's holders were loaded, also past one without a picture field.
                Assert.Equal("7: Lee, Ann; 8: Ray, Bob", system.CredentialHolderManager.SearchCredentialHolders("", 10).ToString());

                system.ConnectionManager.Disconnect();
                Assert.Contains("ServerConnectionFailed", lastServerState());

                // Connected to a port where no bridge listens, the server stays offline.
                var nobody = new TcpListener(IPAddress.Loopback, 0);
                nobody.Start();
                string nobodyPort = MXPBridge.BridgeWindow.PortOf(nobody).ToString();
                nobody.Stop();
                system.SetProperties(new[] { new ACProperty("Address", "127.0.0.1"), new ACProperty("Port", nobodyPort) });
                system.ConnectionManager.Connect();
                Thread.Sleep(3000);
                Assert.Contains("ServerConnectionFailed", lastServerState());
                system.ConnectionManager.Disconnect();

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

        // The bridge writes a door's status line and a queued event line to P+1 together: the event
        // line, already in the listener's reader, is handled and acknowledged without waiting for more bytes.
        [Fact]
        public void EventLineWrittenWithADoorLineIsHandledAndAcknowledged()
        {
            var events = new List<string>();
            ACSystem system = StartPluginAgainstFakeBridge(new List<string>(), s => s.EventManager.EventsOccurred += fired =>
            {
                lock (events) events.AddRange(fired.Select(e => e.ToString()));
            }, out int port, out TcpListener bridge, out _);
            string t = ((char)166).ToString();
            TcpClient bridgeOn89 = null;
            try
            {
                Until(() => { try { bridgeOn89 = new TcpClient("127.0.0.1", port + 1); return true; } catch (SocketException) { return false; } }, "no P+1 listener");
                bridgeOn89.ReceiveTimeout = 5000;
                var writer = new StreamWriter(bridgeOn89.GetStream(), Cp1252);
                writer.Write("<xPro.start.reqDoor1><Site" + t + "Site" + t + "Front Area" + t + "Front Area" + t + "Front" + t + "Front" + t + "CLOSED" + t + "UNLOCKED><xPro.stop>|\r\n" +
                    "<xPro.start.EVENT><xpTime" + t + "12/14/2026 07:40:00><doorRdrId" + t + "Front><userId" + t + "><eventName" + t + "UNLOCKED><eventType" + t + "DOOR><message" + t + "m><isOpen" + t + "F><isLocked" + t + "F><badge" + t + "><xPro.stop>|\r\n");
                writer.Flush();
                string reply;
                try { reply = new StreamReader(bridgeOn89.GetStream(), Cp1252).ReadLine(); }
                catch (IOException) { reply = null; }
                Assert.Equal("<ACK>|", reply);
                Until(() => { lock (events) return events.Any(e => e.Contains("Unlocked from Front Area")); }, "no event: " + string.Join(" / ", events));
            }
            finally
            {
                bridgeOn89?.Close();
                system.ConnectionManager.Disconnect();
                system.Close();
                bridge.Stop();
            }
        }
    }
}
