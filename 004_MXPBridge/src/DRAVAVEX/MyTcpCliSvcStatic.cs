using MXPBridge;
using MXPBridge.Service;
using System;
using System.Net.Sockets;
using System.IO;
using System.Threading;
namespace DRAVAVEX {
  /// <summary>
  /// Holds a single static TCP connection shared by all callers, along with its reader and writer.
  /// </summary>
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
    public static bool Connect(string hostName, int port, string callerId) {
      if (!isConnected()) {
        // A port below 1 is replaced with 80.
        if (port < 1) { port = 80; }
        isConnected();
        try {
          // The TcpClient constructor connects synchronously. On failure the exception is only
          // logged, and the return value reports the state.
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
      // The connection counts as connected only when the client reports Connected and all three
      // stream objects are set.
      bool conTest = _client != null && _client.Connected  && _stream != null && _streamReader != null && _streamWriter != null;
      if (conTest != _lastIsConnected) {
        _lastIsConnected = conTest;
      }
      return conTest;
    }

    public static void Disconnect(bool ifDoClose) {
      // Nothing is closed unless isConnected is true. After a drop detected by Connected, the
      // fields stay set until Connect replaces them.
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
    public static bool sendCommand(string command) {
      if (!isConnected()) { 
        return false;
      }
      try {
        // Each command is sent as one line and flushed immediately.
        _streamWriter.WriteLine(command);
        _streamWriter.Flush();
        return true;
      }
      catch (Exception) { return false; }
    }
    /// <summary>
    /// Collects the text of each &lt;...&gt; group into its own slot, up to 999 slots. An unclosed
    /// '&lt;' takes the rest of the message, and an empty group gives an empty entry. Unused slots
    /// stay null; countFilled is the number of slots written.
    /// </summary>
    public static string[] serverMessage_Split(string serverMessage, ref int countFilled) {
      countFilled = 0;
      string[] returnArray = new string[MAX_reqData];
      int lt = -2;
      int gt = -1;
      int kkk = 0;
      for (int tl = 0, ii = 0; ii < returnArray.Length && (kkk > -1 && tl > -1); ii++) {
        string h = "";
        string hh = "";
        kkk = serverMessage.Substring(gt + 1).IndexOf("<");
        tl = -1;
        if (kkk >= 0) {
          lt = kkk + gt + 1;
          tl = serverMessage.Substring(lt + 1).IndexOf(">");
          if (tl >= 0) {
            gt = tl + lt + 1;
            h = serverMessage.Substring(lt + 1, -1 + gt - lt);
          }
          else {
            h = serverMessage.Substring(lt + 1);
          }
          if (h.Length > 0) {
            if (hh.Length > 0) { hh = hh + " " + h; }
            else { hh += h; }
          }
        }
        if (kkk >= 0) {
          returnArray[ii] = hh;
          countFilled = ii + 1;
        }
      }
      return returnArray;
    }
    
  }
}
