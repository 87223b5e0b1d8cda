using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MXPBridge;
using MXPBridge.ACM;
using Xunit;
using static Tests.MXPBridge.BridgeWindow;

namespace Tests.MXPBridge
{
    public class MelraviaDoorCommandTests
    {
        // A listener in PANRServ's place that answers each message on its connection up to <ACK>|,
        // as PANRServ's Basic Input does, and keeps each as "<connection> <message>". The all-doors
        // reply comes in two writes, split inside the door's name.
        static TcpListener FakePanrServ(List<string> received)
        {
            return Fake((n, bridge) =>
            {
                var reader = new StreamReader(bridge.GetStream());
                var writer = new StreamWriter(bridge.GetStream()) { AutoFlush = true };
                for (string line; (line = reader.ReadLine()) != null;)
                {
                    lock (received) received.Add((n + 1) + " " + line);
                    if (line.Contains("<QUERY><ALL DOORS>"))
                    {
                        writer.Write("<12/14/26><0:0:0><LOGON ACCEPTED>||<12/14/26><0:0:0><DOORSTATUS><Gar");
                        Thread.Sleep(300);
                        writer.Write("age><CLOSED><LOCKDOWN><AREA><COMMON>|<END DOORSTATUS>|<ACK>|");
                    }
                    else
                        writer.Write(line.Contains("<QUERY><DOORS><Garage>")
                            ? "<12/14/26><0:0:0><LOGON ACCEPTED>||<12/14/26><0:0:0><DOORSTATUS><Garage><CLOSED><LOCKDOWN><AREA><COMMON>|<END IDFILE>|<ACK>|"
                            : "<ACK>|");
                }
            });
        }

        // The bridge's Melravia client against it: a door command sent with disconnectWhenDone
        // leaves no <ACK>| behind for the next door query.
        [Fact]
        public void DoorQueryAfterACommandGetsItsOwnReply()
        {
            var received = new List<string>();
            TcpListener panrServ = FakePanrServ(received);
            Program._ApplicationClosing = false;   // a running bridge, also after an earlier test's window closed
            try
            {
                var melravia = new Melravia_AC("127.0.0.1", PortOf(panrServ), new XRelay(), "mx", "mxpass");
                Assert.True(melravia.ACSendCommand("<LOGON><u><p>|<LOCKDOWN><Garage>|", true));
                doorSrc door = melravia.ACGetDoor("Garage", true);
                Assert.Equal(new[] { "1 <LOGON><mx><mxpass>|<LOCKDOWN><Garage>|", "2 <LOGON><mx><mxpass>|<QUERY><DOORS><Garage>|" }, received);
                Assert.Equal("Garage Area", door.doorName);
                string names = string.Join(",", melravia.ACGetDoors(true).Select(d => d.doorName));
                Assert.True(names == "Garage Area", "all doors: " + names.Replace("\0", "\\0"));
            }
            finally { panrServ.Stop(); }
        }

        // A connect that fails after one that worked reports the failure.
        [Fact]
        public void ConnectToAStoppedPeerFailsAfterAnEarlierSuccess()
        {
            TcpListener panrServ = FakePanrServ(new List<string>());
            int port = PortOf(panrServ);
            var client = new MyTcpClient(new XRelay());
            Assert.True(client.Connect("127.0.0.1", port, false, 5));
            panrServ.Stop();
            Assert.False(client.Connect("127.0.0.1", port, false, 5));
        }

        // Behind the licence check (BridgeWindow), in mode 2: two door commands the plug-in writes
        // at once on port P both go on to PANRServ, the second without waiting for more from the plug-in.
        [Fact]
        public void PluginCommandsWrittenTogetherBothReachPanrServ()
        {
            var received = new List<string>();
            TcpListener panrServ = FakePanrServ(received);
            int port = FreePortBase();
            var ini = Ini(2, port);
            ini["acListenPort"] = new[] { "LONG", FreePortBase().ToString() };
            ini["remotePort"] = new[] { "LONG", PortOf(panrServ).ToString() };
            ini["mUser"] = new[] { "STRING", "mx" };
            ini["mPass"] = new[] { "STRING", "mxpass" };
            try
            {
                Run(ini, formMain =>
                {
                    using (TcpClient plugin = Dial(port))
                    {
                        byte[] both = Encoding.ASCII.GetBytes("<LOGON><u><p>|<LOCKDOWN><Garage>|\r\n<LOGON><u><p>|<UNLOCK><Main>|\r\n");
                        plugin.GetStream().Write(both, 0, both.Length);
                        Assert.True(WaitFor(() => { lock (received) return received.Count(l => l.Contains("<LOCKDOWN><Garage>|") || l.Contains("<UNLOCK><Main>|")) == 2; }, 15),
                            "PANRServ's side got: " + string.Join(", ", received) + "; log:\n" + Log(formMain));
                    }
                });
            }
            finally { panrServ.Stop(); }
        }
    }
}
