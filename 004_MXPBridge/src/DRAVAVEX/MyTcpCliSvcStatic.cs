/*
 * Keeps one process-wide TCP connection in static fields and sends text lines over it. Connect
 * opens the socket and wraps its stream in a reader and a writer that use the encodings held by
 * EncodingUtil. isConnected treats the link as up only while the client reports Connected and all
 * four objects exist. sendCommand writes one flushed line, and Disconnect closes and clears all
 * four objects. serverMessage_Split does not touch the socket state; it pulls the bracketed pieces
 * out of a message string.
 */
using MXPBridge;
using MXPBridge.Service;
using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;
namespace DRAVAVEX {
  class MyTcpCliSvcStatic  {
    public  const int _tryPatchMAX = 4;
    public  static Thread _connectionThreadNew = null;
    public const int MAX_reqData = 999;
    public static Object _stateLock = new object();
    private static TcpClient _client = null;
    private static NetworkStream _stream = null;
    private static StreamReader _streamReader = null;
    public static StreamWriter _streamWriter = null;
    public static int _listenerOn = 0;
    public const int _TRUE = 1;
    public const int _FALSE = 0;
    public struct tcpParam {
      public tcpParam(string ipString, int port, bool isV6) {
        this.ipString = ipString;
        this.port = port;
        this.isV6 = isV6;
      }
      public string ipString;
      public int port;
      public bool isV6;
    }
    private static Object _tcpParameters = null;
    private static string _patchHostName = "";
    private static int _patchPort = 0;
    /// <summary>
    /// Does nothing if already connected, so a second call keeps the current link. Connection
    /// failures are logged rather than thrown, and the caller learns the outcome only from the
    /// returned isConnected() value. A port below 1 is replaced by 80.
    /// </summary>
    public static bool Connect(string hostName, int port, string callerId) {
      if (!isConnected()) {
        if (port < 1) { port = 80; }
        isConnected();
        try {
          _client = new System.Net.Sockets.TcpClient(hostName,port);
          _stream = _client.GetStream();
          _streamReader = new System.IO.StreamReader((System.IO.Stream)_stream, MXPBridge.EncodingUtil._reader_streamEncoding);
          _streamWriter = new System.IO.StreamWriter((System.IO.Stream)_stream, MXPBridge.EncodingUtil._writer_streamEncoding);
        }
        catch (System.ArgumentNullException e) {
          MXPBridgeService.LogWriteEntry("MXPBridgeService", "Connect ArgumentNullException: " + e.Message);
        }
        catch (SocketException e) {
          MXPBridgeService.LogWriteEntry("MXPBridgeService", "Connect SocketException: " + e.Message);
        }
        catch (Exception e) {
          MXPBridgeService.LogWriteEntry("MXPBridgeService", "Connect Exception: " + e.Message);
        }
      }
      return isConnected();
    }
    public static bool _lastIsConnected = false;
    public static bool isConnected() {
      bool conTest = _client != null && _client.Connected  && _stream != null && _streamReader != null && _streamWriter != null;
      // Keeps the latest result in a static field so other code can read the last known state
      // without probing the client.
      if (conTest != _lastIsConnected) {
        _lastIsConnected = conTest;
      }
      return conTest;
    }

    /// <summary>
    /// Closes only when asked and when isConnected() holds, so a partly built state, such as a
    /// client whose Connected is false, is left as it is.
    /// </summary>
    public static void Disconnect(bool ifDoClose) {
      if (ifDoClose && isConnected()) {
        _streamReader.Close();
        _streamWriter.Close();
        _stream.Close();
        _client.Close();
        _streamReader = null;
        _streamWriter = null;
        _stream = null;
        _client = null;
      }
    }
    /// <summary>
    /// Returns false instead of throwing when the link is down or when the write or flush fails.
    /// </summary>
    public static bool sendCommand(string command) {
      if (!isConnected()) { 
        return false;
      }
      try {
        _streamWriter.WriteLine(command);
        _streamWriter.Flush();
        return true;
      }
      catch (Exception) { return false; }
    }
    /// <summary>
    /// Collects the text between each '&lt;' and the next '&gt;' into consecutive slots, up to 999,
    /// and ignores text outside brackets. countFilled gives the number of slots used. Example:
    /// "x&lt;a&gt;&lt;bc&gt;" gives "a" and "bc" with countFilled 2. An empty pair "&lt;&gt;" fills
    /// a slot with an empty string. A '&lt;' with no closing '&gt;' takes the rest of the string
    /// and ends the scan.
    /// </summary>
    public static string[] serverMessage_Split(string serverMessage, ref int countFilled) {
      countFilled = 0;
      string[] returnArray = new string[MAX_reqData];
      int ltPos = -2;
      int gtPos = -1;
      int nextLt = 0;
      for (int nextGt = 0, slot = 0; slot < returnArray.Length && (nextLt > -1 && nextGt > -1); slot++) {
        string group = "";
        string cell = "";
        // Positions found in the substring after the last '>' are shifted by gtPos + 1 to become
        // positions in the whole message.
        nextLt = serverMessage.Substring(gtPos + 1).IndexOf("<");
        nextGt = -1;
        if (nextLt >= 0) {
          ltPos = nextLt + gtPos + 1;
          nextGt = serverMessage.Substring(ltPos + 1).IndexOf(">");
          if (nextGt >= 0) {
            gtPos = nextGt + ltPos + 1;
            group = serverMessage.Substring(ltPos + 1, -1 + gtPos - ltPos);
          }
          else {
            group = serverMessage.Substring(ltPos + 1);
          }
          if (group.Length > 0) {
            if (cell.Length > 0) { cell = cell + " " + group; }
            else { cell += group; }
          }
        }
        if (nextLt >= 0) {
          returnArray[slot] = cell;
          countFilled = slot + 1;
        }
      }
      return returnArray;
    }
    
  }
}
