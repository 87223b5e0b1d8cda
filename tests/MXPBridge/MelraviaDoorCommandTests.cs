using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MXPBridge;
using MXPBridge.ACM;
using Xunit;

namespace Tests.MXPBridge
{
    public class MelraviaDoorCommandTests
    {
        // The bridge's Melravia client against a listener in PANRServ's place that answers each
        // message on its connection up to <ACK>|, as PANRServ's Basic Input does: a door command
        // sent with disconnectWhenDone leaves no <ACK>| behind for the next door query.
        [Fact]
        public void DoorQueryAfterACommandGetsItsOwnReply()
        {
            var panrServ = new TcpListener(IPAddress.Loopback, 0);
            panrServ.Start();
            var received = new List<string>();
            new Thread(() =>
            {
                try
                {
                    for (int connection = 1; ; connection++)
                    {
                        TcpClient bridge = panrServ.AcceptTcpClient();
                        int c = connection;
                        new Thread(() =>
                        {
                            using (bridge)
                            {
                                var reader = new StreamReader(bridge.GetStream());
                                var writer = new StreamWriter(bridge.GetStream()) { AutoFlush = true };
                                try
                                {
                                    for (string line; (line = reader.ReadLine()) != null;)
                                    {
                                        lock (received) received.Add(c + " " + line);
                                        writer.Write(line.Contains("<QUERY><DOORS><Garage>")
                                            ? "<12/14/26><0:0:0><LOGON ACCEPTED>||<12/14/26><0:0:0><DOORSTATUS><Garage><CLOSED><LOCKDOWN><AREA><COMMON>|<END IDFILE>|<ACK>|"
                                            : "<ACK>|");
                                    }
                                }
                                catch (IOException) { }
                            }
                        }) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            Program._ApplicationClosing = false;   // a running bridge, also after an earlier test's window closed
            try
            {
                var melravia = new Melravia_AC("127.0.0.1", ((IPEndPoint)panrServ.LocalEndpoint).Port, new XRelay(), "mx", "mxpass");
                Assert.True(melravia.ACSendCommand("<LOGON><u><p>|<LOCKDOWN><Garage>|", true));
                doorSrc door = melravia.ACGetDoor("Garage", true);
                Assert.Equal(new[] { "1 <LOGON><mx><mxpass>|<LOCKDOWN><Garage>|", "2 <LOGON><mx><mxpass>|<QUERY><DOORS><Garage>|" }, received);
                Assert.Equal("Garage Area", door.doorName);
            }
            finally { panrServ.Stop(); }
        }
    }
}
