using System;

namespace MXPBridge
{
    internal class ImplementationClass : DmpMsgInterface
        {
        void DmpMsgInterface.SampleMethod() {}
    }

    public class scToDmp
        {
        public  FormMain              _form1;
        private static XRelay         _v6Relay;

        public scToDmp(FormMain form1, XRelay v6Relay)
            {
            _form1      = form1;
            _v6Relay    = v6Relay;

            int remotePort = iniFileMX._remotePort;

            if (!int.TryParse(form1.txtBxRecipientPort.Text, out remotePort)) { remotePort = iniFileMX._remotePort; }

            doDmp(form1.txtBxRecipientHost.Text, remotePort, _v6Relay);
            }


        public static void doDmp(string txtBxRemoteHost, int txtBxRemotePort, XRelay v6Relay)
            {
            _v6Relay   = v6Relay;

            if (txtBxRemotePort == 0) { txtBxRemotePort = 2001; }

            if (txtBxRemoteHost == null || txtBxRemoteHost.Length == 0)
                {

                txtBxRemoteHost = System.Net.Dns.GetHostName();

                }

            _v6Relay.UpdateStatus(iniTags.MSGBOX_READWRIT, "scToDmp(" + txtBxRemoteHost + ", " + txtBxRemotePort + ")" + Environment.NewLine);

            string result = SocketSendReceive(txtBxRemoteHost, txtBxRemotePort);

            _v6Relay.UpdateStatus(iniTags.MSGBOX_READWRIT, "scToDmp() result = " + result + Environment.NewLine);
            }

        public static System.Net.Sockets.Socket ConnectSocket(string txtBxRemoteHost, int txtBxRemotePort)
            {
            System.Net.Sockets.Socket socket = null;

            System.Net.IPAddress[] serverAddresses = null;

            try {

                serverAddresses = System.Net.Dns.GetHostAddresses(txtBxRemoteHost);
                }
            catch (ArgumentNullException argN)    {_v6Relay.UpdateStatus(iniTags.MSGBOX_always, "ArgumentNullException = " + argN.Message    + Environment.NewLine);}
            catch (ArgumentOutOfRangeException oor) {_v6Relay.UpdateStatus(iniTags.MSGBOX_always, "ArgumentOutOfRangeException = " + oor.Message + Environment.NewLine);}
            catch (System.Net.Sockets.SocketException noG) {_v6Relay.UpdateStatus(iniTags.MSGBOX_always, "SocketException(erCode:"+ noG.ErrorCode +"): " + noG.Message + Environment.NewLine);}
            catch (ArgumentException arg)         {_v6Relay.UpdateStatus(iniTags.MSGBOX_always, "ArgumentException = " + arg.Message       + Environment.NewLine);}
            catch (Exception exc)                 {_v6Relay.UpdateStatus(iniTags.MSGBOX_always, "Exception = " + exc.Message  + Environment.NewLine);}

            if (serverAddresses == null) { return socket; }

            foreach (System.Net.IPAddress address in serverAddresses)
                {
                System.Net.IPEndPoint ipe       = new System.Net.IPEndPoint(address, txtBxRemotePort);

                System.Net.Sockets.Socket tempSocket =
                    new System.Net.Sockets.Socket(ipe.AddressFamily, System.Net.Sockets.SocketType.Stream,
                                    System.Net.Sockets.ProtocolType.Tcp);

                tempSocket.Connect(ipe);

                if (tempSocket.Connected)
                    {
                    socket = tempSocket;
                    break;
                    }
                }

            return socket;}

        private static string SocketSendReceive (string txtBxRemoteHost, int txtBxRemotePort)
            {
            // Construct a string to send as request. We ask for a webpage/resource

            string request = "GET / HTTP/1.1\r\n" + "Host: " + txtBxRemoteHost + "\r\n" + "Connection: Close\r\n\r\n";

            // Encode the string to bytes. We assume the remote host responds in ASCII-encoding.

            byte[] bytesSent = System.Text.Encoding.ASCII.GetBytes(request);

            // Create the buffer we receive into.

            byte[] bytesReceived = new byte[256];

            int     bytes;

            string  incomingText;

            System.Net.Sockets.Socket socket = ConnectSocket(txtBxRemoteHost, txtBxRemotePort);

            if (socket == null) { return "Connection failed"; }

            // Make the actual request and receive the answer

            socket.Send(bytesSent, bytesSent.Length, 0);

            // Little loop to receive all bytes the remote hosts sends, looping until all are received.

            bytes = 0;

            incomingText = "Default HTML page on " + txtBxRemoteHost + ":\r\n";

            do
                {
                bytes = socket.Receive(bytesReceived, bytesReceived.Length, 0);

                incomingText = incomingText + System.Text.Encoding.ASCII.GetString(bytesReceived, 0, bytes);
                } while (bytes > 0);

            return incomingText;}
        }
}
