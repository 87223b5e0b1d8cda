/*
 * Opens a TCP connection to a recipient host and port taken from the main form, falling back to
 * the configured port, and reads short line responses from it. The constructor resolves the host
 * and tries each resolved address until one connects. It then wraps the socket in a writer and
 * reader that callers use directly through public fields. Progress and failures go to the relay's
 * status log rather than being thrown. readByteByByte polls the same network stream the reader
 * wraps, close releases everything, and a separate small class hands out increasing numbers for
 * labelled counters.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using System.Xml.Schema;
using System.Threading;
using System.Net;      // Dns

namespace MXPBridge
{
	public class remoteHost
	{
		private XRelay _v6Relay;
		private NetworkStream networkStream;
		public StreamWriter writer;
		public StreamReader reader;
		public Socket tcpSocket;

		/// <summary>
		/// If the port box does not hold an integer, the configured remote port is used; a parsed
		/// value below 1 is replaced inside IPv6Main.
		/// </summary>
		public remoteHost(FormMain form1, XRelay v6Relay)
		{
			_v6Relay = v6Relay;
			int temPort = iniFileMX._remotePort;
			if (!int.TryParse(form1.txtBxRecipientPort_Text, out temPort))
			{
				temPort = iniFileMX._remotePort;
			}
			IPv6Main(form1.txtBxRecipientHost_Text, temPort);
		}



		/// <summary>
		/// True before any connection succeeds, after every address has failed, and after close.
		/// </summary>
		public bool isClosed()
		{
			return tcpSocket == null? true : false;
		}

		public void IPv6Main(string remoteHost, int remotePort)
		{
			// A port of 0 or a negative number typed in the form is replaced here with this fixed
			// port.
			if (remotePort < 1) remotePort = 1235;
			_v6Relay.UpdateStatus(iniFileMX._level_Info,"remoteHost is : " + remoteHost + Environment.NewLine);
			string temp_remoteHost_IP;
			temp_remoteHost_IP = remoteHost;
			try
			{
				_v6Relay.UpdateStatus(iniFileMX._level_Trivial,"Trying: Dns.GetHostEntry(" + remoteHost + ")" + Environment.NewLine);
				
			
				// Both branches run the same connect loop. This one takes addresses from
				// Dns.GetHostAddresses, the other from the AddressList of Dns.GetHostEntry.
				if (MXSHARE.FOR_MXLIB.isDMP() == true)
				{
					IPAddress[] resolvedServer = Dns.GetHostAddresses(temp_remoteHost_IP);
					_v6Relay.UpdateStatus(iniFileMX._level_Trivial,"Result: resolvedServer.AddressList.Length is " + resolvedServer.Length + Environment.NewLine);
					// Addresses are tried in the order resolution returns them, and each socket is
					// built for that address's family, so IPv4 and IPv6 entries both work. An
					// empty list makes no attempt and leaves tcpSocket untouched.
					for (int i = 0; i < resolvedServer.Length; i++)
					{
						IPAddress resolvedIP = resolvedServer[i];
						IPEndPoint resolvedEp = new IPEndPoint(resolvedIP, remotePort);
						tcpSocket = new Socket(resolvedIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
						try
						{
							tcpSocket.Connect(resolvedEp);
							// These are cleared first so that a failure while building the streams
							// leaves them null.
							writer = null;
							reader = null;
							{
								try
								{
									networkStream = new NetworkStream(tcpSocket);
									writer = new StreamWriter(networkStream, EncodingUtil._writer_streamEncoding);
									reader = new StreamReader(networkStream, EncodingUtil._reader_streamEncoding);
								}
								catch (SocketException e1)
								{
									_v6Relay.UpdateStatus(iniFileMX._level_Error, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): Message exchange failed: " + e1.Message + System.Environment.NewLine);
								}
								catch (IOException e2)
								{
									_v6Relay.UpdateStatus(iniFileMX._level_Error, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): Message exchange failed: " + e2.Message + System.Environment.NewLine);
								}
							}
							// A successful connect ends the search even if building the streams
							// failed, so the connected socket is kept.
							break;
						}
						catch (SocketException e)
						{
							// The failed socket is closed before the next address gets a new one;
							// after the last failure tcpSocket is null, so isClosed() returns true.
							if (tcpSocket != null)
							{
								tcpSocket.Close();
								tcpSocket = null;
							}
							// Only log message if we tried the last host in the list.
							if (i == resolvedServer.Length - 1)
							{
								// When _ernum equals this value, the final connection failure is
								// not logged.
								if (!MXSHARE.FOR_MXLIB._ernum.Equals("35203"))
								{
									_v6Relay.UpdateStatus(iniFileMX._level_Error, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): Failed to connect to the server." + System.Environment.NewLine);
								}
							}
						}
					}
				}
				else
				{
					IPHostEntry resolvedServer = Dns.GetHostEntry(temp_remoteHost_IP);
					_v6Relay.UpdateStatus(iniFileMX._level_Trivial,"Result: resolvedServer.AddressList.Length is " + resolvedServer.AddressList.Length + Environment.NewLine);
					for (int i = 0; i < resolvedServer.AddressList.Length; i++)
					{
						IPAddress resolvedIP = resolvedServer.AddressList[i];
						IPEndPoint resolvedEp = new IPEndPoint(resolvedIP, remotePort);
						tcpSocket = new Socket(resolvedIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
						try
						{
							tcpSocket.Connect(resolvedEp);
							writer = null;
							reader = null;
							{
								try
								{
									networkStream = new NetworkStream(tcpSocket);
									writer = new StreamWriter(networkStream, EncodingUtil._writer_streamEncoding);
									reader = new StreamReader(networkStream, EncodingUtil._reader_streamEncoding);
								}
								catch (SocketException e1)
								{
									_v6Relay.UpdateStatus(iniFileMX._level_Error, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): Message exchange failed: " + e1.Message + System.Environment.NewLine);
								}
								catch (IOException e2)
								{
									_v6Relay.UpdateStatus(iniFileMX._level_Error, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): Message exchange failed: " + e2.Message + System.Environment.NewLine);
								}
							}
							break;
						}
						catch (SocketException e)
						{
							if (tcpSocket != null)
							{
								tcpSocket.Close();
								tcpSocket = null;
							}
							// Only log message if we tried the last host in the list.
							if (i == resolvedServer.AddressList.Length - 1)
							{
								if (!MXSHARE.FOR_MXLIB._ernum.Equals("35203"))
								{
									_v6Relay.UpdateStatus(iniFileMX._level_Error, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): Failed to connect to the server." + System.Environment.NewLine);
								}
							}
						}
					}
				}
			}
			catch (SocketException e)
			{
				// Resolution failures land here and no connection attempt is made.
				_v6Relay.UpdateStatus(iniFileMX._level_Error, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): Could not resolve server DNS name: " + e.Message + System.Environment.NewLine);
			}
		}

		/// <summary>
		/// Waits up to timeoutMillisec for the first character, then reads one character at a time.
		/// It stops when bufsize characters are read or 100 ms have passed since the first one. The
		/// text is returned cut before the first carriage return, or before the first line feed if
		/// there is none. For "OK\r\n" arriving together it returns "OK"; if nothing arrives in
		/// time it returns an empty string.
		/// </summary>
		public string readByteByByte(int bufsize, int timeoutMillisec)
		{
			string ret = "";
			char[] retChar = new char[bufsize];
			DateTime dtStart = DateTime.Now;
			int index = 0;
			int read = 0;
			while ((dtStart.AddMilliseconds(timeoutMillisec) >= DateTime.Now)
				&& index < bufsize)
			{
				// A reader that has not read yet is not asked, as its Peek would wait for the socket.
				if (networkStream.DataAvailable || (index > 0 && reader.Peek() >= 0))
				{
					// When this flag is on, each read index is traced to the status log.
					if (ACM.Melravia_AC.doDansChar) _v6Relay.UpdateStatus(iniFileMX._level_Trivial, index.ToString() + ".");
					read = reader.Read(retChar, index, 1);
					if (read > 0)
					{
						index++;
						// The first character restarts the clock with a fixed 100 ms window, which
						// covers the rest of the response as a whole, not each character.
						if (index == 1)
						{
							dtStart = DateTime.Now;
							timeoutMillisec = 100;
						}
					}
				}
				else
					Thread.Sleep(8);
			}
			_v6Relay.UpdateStatus(iniFileMX._level_Info,Environment.NewLine);
			ret = new string(retChar, 0, index);

			// A carriage return is preferred, and a line feed is searched for only when none
			// exists, so "A\nB\r" yields "A\nB".
			int eol = ret.IndexOf("\r");
			if (eol < 0)
			{
				eol = ret.IndexOf("\n");
			}
			if (eol >= 0)
			{
				ret = ret.Remove(eol);
			}
			return ret;
		}

		/// <summary>
		/// Releases the reader, writer, stream and socket in that order, nulling each one. A second
		/// call therefore does nothing, and isClosed() then returns true.
		/// </summary>
		public void close()
		{
			//rs
			if (reader != null)
			{
				reader.Close();
				reader.Dispose();
				reader = null;
			}
			//ws
			if (writer != null)
			{
				writer.Close();
				writer.Dispose();
				writer = null;
			}
			//ns
			if (networkStream != null)
			{
				networkStream.Close();
				networkStream.Dispose();
				networkStream = null;
			}
			//ts
			if (tcpSocket != null)
			{
				tcpSocket.Close();
				tcpSocket.Dispose();
				tcpSocket = null;
			}
		}

		/// <summary>
		/// Writes a one-line usage hint at error level.
		/// </summary>
		private void DisplayUsage()
		{
			_v6Relay.UpdateStatus(iniFileMX._level_Error, "IPv6Client server_name" + Environment.NewLine);
		}
	} //end class remoteHost

	/// <summary>
	/// _countLast is static and shared by every instance. Each constructor increments it and keeps
	/// the result, so the first instance gets 1, the second 2, and so on.
	/// </summary>
	public class thCount
	{
		public static ulong _countLast = 0;
		public ulong _countNow;
		public string _prefix;
		public string _suffix;

		public thCount(string prefix, string suffix)
		{
			_countNow = ++_countLast;
			_prefix = prefix;
			_suffix = suffix;
		}
		/// <summary>
		/// A non-null argument overrides the stored prefix or suffix, otherwise the stored one is
		/// used, and null in both gives nothing. For the third instance built with ("T", "-"),
		/// str(null, ":") returns "T3:".
		/// </summary>
		public string str (string prefix, string suffix)
		{
			if (_countNow >= 0)
			{
				string s;
				if (prefix != null) s = prefix;
				else if (_prefix != null) s = _prefix;
				else s = "";
				s = s + _countNow.ToString();
				if (suffix != null) return s + suffix;
				else if (_suffix != null) return s + _suffix;
				else return s;
			}
			else return "";
		}
		/// <summary>
		/// Uses only the stored prefix and suffix, so the third instance built with ("T", "-")
		/// gives "T3-".
		/// </summary>
		public string str()
		{
			if (_countNow >= 0)
			{
				string s;
				if (_prefix != null) s = _prefix;
				else s = "";
				s = s + _countNow.ToString();
				if (_suffix != null) return s + _suffix;
				else return s;
			}
			else return "";
		}
	}


} //namespace MXPBridge
