/*
 * Serves one accepted TCP client of the basic-input interface. ThreadRun wraps the socket in
 * Windows-1252 reader and writer streams and polls for data every 250 ms. It reads each message
 * through TcpClientThreadClass.ReadByteByByte and checks it with basicInput_verifyUserAndPass.
 * When the credentials match, it passes the message to HandleRequestsFromPluginWorker, which finds
 * a request tag, calls the matching delegate on FrmMain.PanrServForm and writes the returned
 * string back to the client. Every message must carry its own LOGON credentials, which are
 * compared with the static _InputUser and _InputPass fields shared by all instances. On exit the
 * thread releases its streams and the socket, and marks its slot in thBasicInputTCP as true.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Melravia.PureAccess.ADPod.Common;
using PANRServ.PaSrvrConn;

namespace PANRServ.PaBasic
{
    /// <summary>
    /// The stream fields are instance state, so each concurrent ThreadRun call needs its own
    /// instance; sharing one instance would let connections overwrite each other's streams.
    /// </summary>
    public class thBasicInput
    {
        /// <summary>
        /// The reader and writer below both wrap this stream, and all three are closed together in
        /// ThreadRun's cleanup.
        /// </summary>
        private NetworkStream _basicNetworkStream;
        private StreamReader _basicStreamReader;
        private StreamWriter _basicStreamWriter;

        /// <summary>
        /// The parameter must be a boxed thBasicInputTCP.thBasicInputParametersStruct, otherwise
        /// the cast throws before any try block is entered.
        /// </summary>
        public void ThreadRun(object thBasicInputParameters)
        {
            // Its Str() result prefixes the status messages written for this connection.
            var num = new thCount("(C", ") ");
            Console.WriteLine("CLIENT CONNECTED!");
            var obj = (thBasicInputTCP.thBasicInputParametersStruct) thBasicInputParameters;
            var socket = obj.ACM_ParserFunctionSocket;
            var threadIndex = obj.threadArrayIndex;
            // Reports the shared thread counter as it stands when this thread starts; the matching
            // decrement is in the inner finally.
            FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                new object[]
                {
                    3, string.Format("Thread_Count = {0}", thBasicInputTCP._listening_threadAvaiableAy_Count)
                });
            var receivedMessage = "";
            try
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    new object[] {3, num.Str() + "Server started."});
                try
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[]
                        {
                            1, string.Format("{0}ACCEPTED connection from: {1}", num.Str(), socket.RemoteEndPoint)
                        });
                    try
                    {
                        // Code page 1252 is a single-byte encoding, so each character read or
                        // written maps to exactly one byte on the wire.
                        var encoding = Encoding.GetEncoding(1252);
                        var encoding2 = Encoding.GetEncoding(1252);
                        _basicNetworkStream = new NetworkStream(socket);
                        _basicStreamReader = new StreamReader(_basicNetworkStream, encoding);
                        _basicStreamWriter = new StreamWriter(_basicNetworkStream, encoding2);
                        Console.WriteLine("CLIENT CONNECTED.");
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                            new object[]
                            {
                                1,
                                string.Format("{0}LoopStart: {1} : {2} : {3}", num.Str(), thBasicInputTCP.ServerIsLive(),
                                    _basicStreamReader != null, thBasicInputTCP.SocketIsConnected(socket))
                            });
                        // The reader test stays true inside the loop because nothing in it sets
                        // the reader to null, so in practice the loop ends when the server stops
                        // being live or the socket disconnects.
                        while (
                            thBasicInputTCP.ServerIsLive() &&
                            _basicStreamReader != null &&
                            thBasicInputTCP.SocketIsConnected(socket)
                        )
                        {
                            // DataAvailable does not block, so an idle connection rechecks the
                            // loop conditions every 250 ms instead of waiting on a read.
                            if (_basicNetworkStream.DataAvailable)
                            {
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                                    new object[] {4, "MyTcpListener: (_basicNetworkStream.DataAvailable)"});
                                var readByteByByteOutLen = 0;
                                // Returns one received message as a string for the credential
                                // check and dispatch below.
                                var text = TcpClientThreadClass.ReadByteByByte(_basicNetworkStream,
                                    _basicStreamReader, 20000, 1100, ref readByteByByteOutLen);
                                string rCmdWithPassBlurredIfValid;
                                // Credentials are checked on every message, not once per
                                // connection, so each request must repeat its LOGON segment; 4 is
                                // the minimum trimmed password length accepted.
                                if (basicInput_verifyUserAndPass(text, 4, out rCmdWithPassBlurredIfValid))
                                {
                                    // Only the masked copy is logged, while the unmasked text is
                                    // what HandleRequestsFromPluginWorker parses.
                                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                                        new object[] {2, "Received: " + rCmdWithPassBlurredIfValid});
                                    HandleRequestsFromPluginWorker(text, _basicStreamWriter);
                                }
                                else
                                {
                                    // A failed check writes nothing back, so the client gets no
                                    // response to that message and the connection stays open.
                                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                                        new object[] {2, "Received Basic Input with Invalid Password."});
                                }
                            }
                            else
                            {
                                Thread.Sleep(250);
                            }
                        }

                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                            new object[]
                            {
                                1,
                                string.Format("{0}LoopEnd: {1} : {2} : {3}", num.Str(), thBasicInputTCP.ServerIsLive(),
                                    _basicStreamReader != null, thBasicInputTCP.SocketIsConnected(socket))
                            });
                        Console.WriteLine("CLIENT TEST LOOP EXITING.");
                    }
                    catch (SocketException ex)
                    {
                        // A socket error ends this connection's loop; the finally below still
                        // releases the streams and the socket.
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                            new object[] {0, num.Str() + ": Message exchange failed: " + ex.Message});
                    }
                    catch (OutOfMemoryException ex2)
                    {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                            new object[] {0, num.Str() + ": " + ex2.Message + " OutOfMemoryException LST02"});
                    }
                    catch (IOException ex3)
                    {
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                            new object[]
                            {
                                0,
                                string.Format("{0}[\" + Program._readToEndCounter.ToString() + \"]len({1}:{2})): {3} IOException LST02",
                                    num.Str(), receivedMessage.Length, AsciiCodes(receivedMessage), ex3.Message)
                            });
                    }
                    catch (Exception ex4)
                    {
                        // Unexpected exceptions go to LogUtil and appear twice on the status line,
                        // the second time with the stack trace.
                        LogUtil.Error(ex4.Message, ex4);
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                            new object[] {0, num.Str() + ": " + ex4.Message + " Exception LST02"});
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                            new object[] {0, num.Str() + ": " + ex4.Message + " Exception LST02 $" + ex4.StackTrace});
                    }
                    finally
                    {
                        // Runs whether the loop ended normally or through one of the exceptions
                        // caught above, so the shared counter drops once per connection.
                        thBasicInputTCP._listening_threadAvaiableAy_Count--;
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                            new object[]
                            {
                                3, string.Format("Thread_Count = {0}", thBasicInputTCP._listening_threadAvaiableAy_Count)
                            });
                        FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                            new object[]
                            {
                                1, string.Format("{0}EXITING connection from: {1}", num.Str(), socket.RemoteEndPoint)
                            });
                        // Disposal runs from the wrappers inward: reader, writer, network stream,
                        // then the socket; the null checks cover an exception thrown before the
                        // streams were created.
                        if (_basicStreamReader != null)
                        {
                            _basicStreamReader.Close();
                            _basicStreamReader.Dispose();
                        }

                        if (_basicStreamWriter != null)
                        {
                            _basicStreamWriter.Close();
                            _basicStreamWriter.Dispose();
                        }

                        if (_basicNetworkStream != null)
                        {
                            _basicNetworkStream.Close();
                            _basicNetworkStream.Dispose();
                            // Only the network stream field is reset to null; the reader and
                            // writer fields keep their disposed objects.
                            _basicNetworkStream = null;
                        }

                        socket.Close();
                        socket.Dispose();
                    }
                }
                catch (SocketException ex5)
                {
                    // Reached only for exceptions thrown outside the inner try, such as from the
                    // status call that reads socket.RemoteEndPoint.
                    LogUtil.Error(ex5.Message, ex5);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {0, num.Str() + ": Server could not accept connection: " + ex5.Message});
                }
                catch (Exception ex6)
                {
                    LogUtil.Error(ex6.Message, ex6);
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {0, num.Str() + ": " + ex6.Message + " Exception LST03"});
                }
            }
            catch (SocketException ex7)
            {
                // These outer handlers wrap their own status call in try/catch, so a failing
                // Invoke is only logged and cannot escape the thread.
                LogUtil.Error(ex7.Message, ex7);
                try
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[]
                        {
                            0, string.Format("{0}: Failed to start server({1}): {2}", num.Str(), ex7.ErrorCode, ex7.Message)
                        });
                }
                catch (Exception ex8)
                {
                    LogUtil.Error(ex8.Message, ex8);
                }
            }
            catch (Exception ex9)
            {
                LogUtil.Error(ex9.Message, ex9);
                try
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {0, num.Str() + ": " + ex9.Message});
                }
                catch (Exception ex10)
                {
                    LogUtil.Error(ex10.Message, ex10);
                }
            }
            finally
            {
                // Sets this thread's entry in the shared availability array to true on every exit
                // from the outer try, including the error paths.
                thBasicInputTCP._listening_threadAvaiableAy[threadIndex] = true;
            }
        }

        /// <summary>
        /// Renders the string as comma-separated decimal byte values for diagnostics: "AB" gives
        /// "65,66". An empty string yields null rather than an empty string, and StrToByteAy's
        /// limits apply.
        /// </summary>
        public static string AsciiCodes(string s)
        {
            string text = null;
            byte[] array = StrToByteAy(s);
            foreach (var b in array)
            {
                if (text == null)
                    text = b.ToString();
                else
                    text = string.Format("{0},{1}", text, b);
            }

            return text;
        }

        /// <summary>
        /// Converts each char by its numeric value rather than by an encoding. 'A' becomes 65 and
        /// 'é' (U+00E9) becomes 233, but any char above 255, such as '€' (U+20AC), makes
        /// Convert.ToByte throw OverflowException.
        /// </summary>
        public static byte[] StrToByteAy(string s)
        {
            var array = s.ToCharArray();
            var array2 = new byte[array.Length];
            for (var i = 0; i < array.Length; i += 1)
            {
                array2[i] = Convert.ToByte(array[i]);
            }

            return array2;
        }

        /// <summary>
        /// Returns true only when the first LOGON segment has at least three fields whose second
        /// and third, trimmed, match _InputUser (case-insensitive) and _InputPass (case-sensitive).
        /// On success the out value is the command with the password masked; otherwise it is the
        /// command unchanged. Any exception is logged and counts as a failed check.
        /// </summary>
        public static bool basicInput_verifyUserAndPass(string receivedCommand, int passwordMinLen,
            out string rCmdWithPassBlurredIfValid)
        {
            try
            {
                // With passwordMinLen 4, a configured password of "abc" (3 trimmed characters)
                // rejects every message before the command is examined. An empty password fails
                // the same way, and a null one throws and is caught below.
                if (_InputPass.Trim().Length < passwordMinLen)
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[]
                        {
                            2, string.Format("User Error: Basic password must be longer than {0} characters.", passwordMinLen)
                        });
                    rCmdWithPassBlurredIfValid = receivedCommand;
                    return false;
                }

                var flag = false;
                // Only the first segment whose split yields at least three fields and whose first
                // field contains "LOGON" is judged, even if it fails. Example: fields "LOGON", "
                // admin ", "pw12" with _InputUser "Admin" and _InputPass "pw12" give true.
                foreach (var segment in receivedCommand.Split('|'))
                {
                    var num = 0;
                    var array = TcpClientThreadClass.serverMessage_Split(segment, ref num);
                    if (num < 3 || !array[0].Contains("LOGON")) continue;
                    flag = string.Equals(array[1].Trim(), _InputUser.Trim(), StringComparison.OrdinalIgnoreCase) &&
                           string.Equals(array[2].Trim(), _InputPass.Trim(), StringComparison.Ordinal);
                    break;
                }

                // Replace masks every occurrence of the password anywhere in the command, not only
                // in the LOGON field; the masked copy is used for logging only.
                if (flag)
                    rCmdWithPassBlurredIfValid = receivedCommand.Replace(_InputPass.Trim(), "***");
                else
                    rCmdWithPassBlurredIfValid = receivedCommand;
                return flag;
            }
            catch (Exception ex)
            {
                LogUtil.Error(ex.Message, ex);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    new object[] {2, "Exception verifying Basic password: " + ex.Message});
                rCmdWithPassBlurredIfValid = receivedCommand;
                return false;
            }
        }

        /// <summary>
        /// Dispatches on the first tag in this if-else chain that the whole message contains, so
        /// when a message carries several tags the earlier branch wins. Each handled request echoes
        /// the form's reply to the status line, writes it to the client and flushes. The method
        /// returns true whenever it returns; exceptions from form calls other than the guarded
        /// retries propagate to ThreadRun.
        /// </summary>
        public bool HandleRequestsFromPluginWorker(string clientMessage, StreamWriter streamWriter)
        {
            if (clientMessage.Contains("<QUERY><ALL DOORS>"))
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    new object[] {2, "Received request for 'ALL DOORS'"});
                var text = "";
                // Makes up to 15 guarded attempts with 100 ms between failures, then a 16th call
                // outside the try whose exception reaches the caller. Example: if the first two
                // attempts throw, i = 1 logs "Retry(1/15)", i = 2 logs "Retry(2/15)" and succeeds,
                // and the loop breaks.
                var num = 15;
                for (var i = 0; i <= num; i += 1)
                {
                    if (i == num)
                    {
                        text = (string) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetAllDoors);
                    }
                    else
                    {
                        try
                        {
                            if (i > 0)
                                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                                    new object[]
                                    {
                                        2, string.Format("Retry({0}/{1}) Get 'ALL DOORS'", i, num)
                                    });
                            text = (string) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetAllDoors);
                            break;
                        }
                        catch (Exception ex)
                        {
                            LogUtil.Error(ex.Message, ex);
                            Thread.Sleep(100);
                        }
                    }
                }

                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    new object[] {2, "ALL DOORS" + text + "|"});
                // Only the form's string is sent to the client; the tag-name prefix and trailing
                // '|' appear on the status line only, here and in the other branches.
                streamWriter.Write(text);
                streamWriter.Flush();
            }
            else if (clientMessage.Contains("<QUERY><DOORS>"))
            {
                // "notFound" marks that no usable segment was found, and then nothing is written
                // back. The tag must start a '|'-separated segment, although the Contains test
                // above matches it anywhere, and the segment needs at least three fields. A door
                // name that is literally "notFound" is treated the same way.
                var text2 = "notFound";
                var array = clientMessage.Split('|');
                foreach (var text3 in array)
                    if (text3.StartsWith("<QUERY><DOORS>"))
                    {
                        var num2 = 0;
                        var array2 = TcpClientThreadClass.serverMessage_Split(text3, ref num2);
                        if (num2 < 3) break;
                        text2 = array2[2];
                        break;
                    }

                if (text2 != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "Received request for 'DOOR'"});
                    // The cast unboxes, so FindDoorIdFromName must return a boxed long; that id
                    // then selects the reply from GetDoor.
                    var id =
                        (long) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindDoorIdFromName,
                            new object[] {text2});
                    var text4 = (string) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetDoor,
                        new object[] {id});
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "DOOR" + text4 + "|"});
                    streamWriter.Write(text4);
                    streamWriter.Flush();
                }
            }
            else if (clientMessage.Contains("<QUERY><ALL IDFILE>"))
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    new object[] {2, "Received request for 'ALL IDFILE'"});
                // This request takes no argument, so the form is called directly without parsing
                // segments, as in the quick-request users branch.
                var text5 = (string) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetUsers);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    new object[] {2, "ALL IDFILE" + text5 + "|"});
                streamWriter.Write(text5);
                streamWriter.Flush();
            }
            else if (clientMessage.Contains("<QUERY><" + PASHARE.FOR_PANRServ._quickReqUsersTag + ">"))
            {
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    new object[] {2, "Received request for '" + PASHARE.FOR_PANRServ._quickReqUsersTag + "'"});
                var text6 =
                    (string) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetUsersWithImages);
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    new object[] {2, PASHARE.FOR_PANRServ._quickReqUsersTag + text6 + "|"});
                streamWriter.Write(text6);
                streamWriter.Flush();
            }
            else if (clientMessage.Contains("<QUERY><IDFILE>"))
            {
                var text7 = "notFound";
                var array3 = clientMessage.Split('|');
                foreach (var text8 in array3)
                    if (text8.StartsWith("<QUERY><IDFILE>"))
                    {
                        var num3 = 0;
                        var array4 = TcpClientThreadClass.serverMessage_Split(text8, ref num3);
                        if (num3 < 3) break;
                        text7 = array4[2];
                        break;
                    }

                if (text7 != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "Received request for 'IDFILE'"});
                    var flag = false;
                    long id;
                    // A non-numeric id such as "12a" becomes 0 instead of failing, and GetUser is
                    // still called with it; flag is always false here.
                    if (!long.TryParse(text7, out id))
                        id = 0L;
                    var text9 =
                        (string) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetUser,
                            new object[] {id, flag});
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "IDFILE" + text9 + "|"});
                    streamWriter.Write(text9);
                    streamWriter.Flush();
                }
            }
            else if (clientMessage.Contains("<QUERY><IDFILE IMAGES>"))
            {
                var text10 = "notFound";
                var array5 = clientMessage.Split('|');
                foreach (var text11 in array5)
                    if (text11.StartsWith("<QUERY><IDFILE IMAGES>"))
                    {
                        var num4 = 0;
                        var array6 = TcpClientThreadClass.serverMessage_Split(text11, ref num4);
                        if (num4 < 3) break;
                        text10 = array6[2];
                        break;
                    }

                if (text10 != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "Received request for 'IDFILE IMAGES'"});
                    long id2;
                    // Non-numeric ids fall back to 0 here as well, and GetUserImages is still
                    // called.
                    if (!long.TryParse(text10, out id2))
                        id2 = 0L;
                    var text12 =
                        (string) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.GetUserImages,
                            new object[] {id2});
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "IDFILE IMAGES" + text12 + "|"});
                    streamWriter.Write(text12);
                    streamWriter.Flush();
                }
            }
            else if (clientMessage.Contains("<ADMIT>"))
            {
                var text13 = "notFound";
                var array7 = clientMessage.Split('|');
                foreach (var text14 in array7)
                    if (text14.StartsWith("<ADMIT>"))
                    {
                        var num5 = 0;
                        var array8 = TcpClientThreadClass.serverMessage_Split(text14, ref num5);
                        // Door commands take the door name from the second field, so only two
                        // fields are required; this test equals the "< 2" used by the branches
                        // below.
                        if (num5 <= 1) break;
                        text13 = array8[1];
                        break;
                    }

                if (text13 != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "Received request for 'ADMIT'"});
                    // The access point cache is tried first; a door not in it (Id 0) falls back to
                    // looking the door up by name through the form.
                    var id3 = FrmMain.GetAccessPointFromName(text13).Id;
                    if (id3 <= 0L)
                        id3 = (long) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindDoorIdFromName,
                            new object[] {text13});
                    var text15 =
                        (string) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.Admit, new object[] {id3});
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "ADMIT" + text15 + "|"});
                    streamWriter.Write(text15);
                    streamWriter.Flush();
                }
            }
            else if (clientMessage.Contains("<UNLOCK>"))
            {
                var text16 = "notFound";
                var array9 = clientMessage.Split('|');
                foreach (var text17 in array9)
                    if (text17.StartsWith("<UNLOCK>"))
                    {
                        var num6 = 0;
                        var array10 = TcpClientThreadClass.serverMessage_Split(text17, ref num6);
                        if (num6 < 2) break;
                        text16 = array10[1];
                        break;
                    }

                if (text16 != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "Received request for 'UNLOCK'"});
                    // Unlike ADMIT, UNLOCK resolves the door only through FindDoorIdFromName,
                    // without trying FrmMain.GetAccessPointFromName first; LOCKDOWN and
                    // RESETNORMAL do the same.
                    var id4 =
                        (long) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindDoorIdFromName,
                            new object[] {text16});
                    var text18 =
                        (string) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.Unlock, new object[] {id4});
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "UNLOCK" + text18 + "|"});
                    streamWriter.Write(text18);
                    streamWriter.Flush();
                }
            }
            else if (clientMessage.Contains("<LOCKDOWN>"))
            {
                var text19 = "notFound";
                var array11 = clientMessage.Split('|');
                foreach (var text20 in array11)
                    if (text20.StartsWith("<LOCKDOWN>"))
                    {
                        var num7 = 0;
                        var array12 = TcpClientThreadClass.serverMessage_Split(text20, ref num7);
                        if (num7 < 2) break;
                        text19 = array12[1];
                        break;
                    }

                if (text19 != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "Received request for 'LOCKDOWN'"});
                    var id5 =
                        (long) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindDoorIdFromName,
                            new object[] {text19});
                    var text21 =
                        (string) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.Lockdown, new object[] {id5});
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "LOCKDOWN" + text21 + "|"});
                    streamWriter.Write(text21);
                    streamWriter.Flush();
                }
            }
            else if (clientMessage.Contains("<RESETNORMAL>"))
            {
                var text22 = "notFound";
                var array13 = clientMessage.Split('|');
                foreach (var text23 in array13)
                    if (text23.StartsWith("<RESETNORMAL>"))
                    {
                        var num8 = 0;
                        var array14 = TcpClientThreadClass.serverMessage_Split(text23, ref num8);
                        if (num8 < 2) break;
                        text22 = array14[1];
                        break;
                    }

                if (text22 != "notFound")
                {
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "Received request for 'RESETNORMAL'"});
                    var id6 =
                        (long) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.FindDoorIdFromName,
                            new object[] {text22});
                    var text24 =
                        (string) FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.SetNormal, new object[] {id6});
                    FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                        new object[] {2, "RESETNORMAL" + text24 + "|"});
                    streamWriter.Write(text24);
                    streamWriter.Flush();
                }
            }
            else
            {
                // Unrecognised messages get no reply. The password is masked before logging, and a
                // null or blank password skips Replace, which throws on an empty search string.
                var pass = _InputPass == null ? "" : _InputPass.Trim();
                var loggedMessage = pass.Length > 0 ? clientMessage.Replace(pass, "***") : clientMessage;
                FrmMain.PanrServForm.Invoke(FrmMain.PanrServForm.UpdateStatusLine,
                    new object[] {3, "UNHANDLED Basic Input: " + loggedMessage});
            }

            return true;
        }

        /// <summary>
        /// These credentials are static and shared by every instance and connection thread. They
        /// are read again for each message, so a change takes effect from the next message checked.
        /// </summary>
        public static string _InputUser = "";
        public static string _InputPass = "";
        public static string _InputImgPath = "";
    }
}
