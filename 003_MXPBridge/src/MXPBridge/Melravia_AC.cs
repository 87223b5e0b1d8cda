/*
 * Talks to an access-control server over one TCP client. Each query method builds a '|'-delimited
 * command that starts with a logon segment and passes it by ref to localSrvrTCP.handleACLogin,
 * which may change it. It then sends the command through sendCommandToRecipient, which connects on
 * demand, tries at most twice and can disconnect afterwards. Replies are split on '|' and each
 * segment into elements: DOORSTATUS elements become doorSrc records with mapped state and mode,
 * and IDFILE elements become acmUser records. User listings are paged: block 1 fetches the full
 * list and caches it in _resultsInitUserList, and later blocks only slice that cache, so block 1
 * must come first. The remaining members return fixed branding values for an about box.
 */
using MXSHARE;
using PASHARE;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform;


namespace MXPBridge
{
    namespace ACM
    {
        /// <summary>
        /// Implements both the access-control interface (doors, users and raw commands) and the
        /// branding interface; one instance owns one MyTcpClient, built on the XRelay it was given.
        /// </summary>
        internal class Melravia_AC : ACInterface, BrandInterface
        {
            /// <summary>
            /// Receives all status and log output at numbered levels; the constructor also hands it
            /// to the TCP client.
            /// </summary>
            XRelay _xRelay;
            /// <summary>
            /// The only connection used by this instance. Each request chooses whether it is closed
            /// afterwards, so a run of requests can share one open link.
            /// </summary>
            public MyTcpClient _tcpMelraviaCli;
            /// <summary>
            /// These defaults are replaced by the constructor values, which are used for every
            /// connect and reconnect.
            /// </summary>
            string _hostName = "localhost";
            public int _hostPort = 81;
            string _user = "";
            string _pass = "";
            /// <summary>
            /// Passed as the level argument of UpdateStatus together with the CAR_ON or CAR_OFF
            /// text after each connect check in sendCommandToRecipient.
            /// </summary>
            const int slp_900 = 900;
            /// <summary>
            /// When true, both user parsers build idInitials from letters of the names instead of
            /// from the credential id.
            /// </summary>
            public static bool _USEOLDINITALS4idInitials = false;
            /// <summary>
            /// Exact upper-case alarm texts; isAlarmStatus compares a trimmed, upper-cased element
            /// against each one.
            /// </summary>
            string[] alarmStatAy = { "ALARM UNAUTHORIZED", "ALARM TAMPER", "ALARM AUX", "ALARM REX", "ALARM EXTENDED", "ALARM COMMUNICATIONS" };
            /// <summary>
            /// Cached reply of the last block-1 user listing, from either the full or the quick
            /// method. Later blocks page through this string without asking the server again, so it
            /// stays as it is until the next block-1 call.
            /// </summary>
            string _resultsInitUserList = "";
            /// <summary>
            /// Pairs a door event text with an error name and a seconds value.
            /// </summary>
            public struct errEvent
            {
                public string doorEventIn;
                public string doorErrorOut;
                public float doorStatusSeconds;
                public errEvent(string doorEventIn, string doorErrorOut, float doorStatusSeconds)
                {
                    this.doorEventIn = doorEventIn;
                    this.doorErrorOut = doorErrorOut;
                    this.doorStatusSeconds = doorStatusSeconds;
                }
            }
            public static bool doDansChar = false;
            /// <summary>
            /// Static table of four entries. Only the unauthorized-open entry carries a
            /// non-negative seconds value (0.3); the others use -1. TAMPER maps to the same error
            /// name as UNAUTHORIZED OPEN.
            /// </summary>
            public static errEvent[] errEventAy = {
                                                    new errEvent("UNAUTHORIZED OPEN", "DoorForcedOpen", 0.3f)
                                                  , new errEvent("EXTENDED OPEN"    , "DoorOpenTooLong" , -1)
                                                  , new errEvent("CONTROLLER FAILURE", "ConnectionLost" , -1)
                                                  , new errEvent("TAMPER"           , "DoorForcedOpen"  , -1)
                                                  };
            /// <summary>
            /// Offsets of the name, status and mode elements, counted from the DOORSTATUS element.
            /// For elements [.., DOORSTATUS, Lobby, CLOSED, NORMAL, ..], offset 1 gives Lobby and
            /// offset 3 gives NORMAL.
            /// </summary>
            enum DOORSTATUS
            {
                  doorname = 1
                , doorstatus = 2
                , doormode = 3
            }
            /// <summary>
            /// Shared by all instances. Each request overwrites it before sending, so the final
            /// progress code in sendCommandToRecipient names the requester, for example
            /// IAC0815[doors].
            /// </summary>
            public static string _callerId = "none";

            /// <summary>
            /// Stores the connection settings and creates the client but does not connect; the
            /// first request does that.
            /// </summary>
            public Melravia_AC(string hostName, int hostPort, XRelay xRelay, string user, string pass)
            {
                _hostName = hostName;
                _hostPort = hostPort;
                _xRelay = xRelay;
                _user = user;
                _pass = pass;
                _tcpMelraviaCli = new MyTcpClient(_xRelay);
            }
            /// <summary>
            /// Queries one door and returns the door built from the first usable DOORSTATUS segment
            /// of the reply. If an error segment or the end marker comes first, or no segment
            /// qualifies, the default doorSrc built below is returned.
            /// </summary>
            public doorSrc ACGetDoor(string doorId, bool disconnectWhenDone)
            {
                // This is a static flag, so clearing it turns off the extra debug line in
                // sendCommandToRecipient for later calls too, until something sets it again.
                MyTcpClient._DBUGMSG2016SEP30 = false;
                _xRelay.UpdateStatus(3, "1. ACGetDoor(" + doorId + ") Starting." + Environment.NewLine);
                doorSrc doorSrc = new doorSrc();

                // The logon segment holds <u><p> as written. The command is passed by ref to
                // handleACLogin, and the value logged at level 5 afterwards is the one that is
                // sent.
                string commandStr = "<LOGON><u><p>|" + "<QUERY><DOORS><" + doorId + ">|";
                string logOnAcceptOrMsg = "";
                Boolean infoLoggingEnabled = false;
                localSrvrTCP.handleACLogin(_user, _pass, ref commandStr, ref logOnAcceptOrMsg, ref infoLoggingEnabled);
                _xRelay.UpdateStatus(4, "2. ACGetDoor handleACLogin(" + doorId + ", " + logOnAcceptOrMsg + " : " + infoLoggingEnabled.ToString() + ")" + Environment.NewLine);
                _xRelay.UpdateStatus(5, "2. ACGetDoor handleACLogin(" + doorId + ", " + commandStr + ")" + Environment.NewLine);
                FOR_MXLIB._ernum = "IACD0580";
                _callerId = "gdoor";
                // 20000 goes in as readByBytesBUFSIZ. The connection is closed afterwards only
                // when disconnectWhenDone is true.
                string Results = sendCommandToRecipient(20000, this._tcpMelraviaCli, commandStr, this._xRelay, disconnectWhenDone, 4);
                _xRelay.UpdateStatLine(3, "Results.Length = " + Results.Length.ToString());
                _xRelay.UpdateStatLine(4, "GetDoorResults: " + Results);

                FOR_MXLIB._ernum = "IACD0600.10";
                _xRelay.UpdateStatSplit(3, "QUERY DOOR(" + doorId + ") Results", Results, '|');

                FOR_MXLIB._ernum = "IACD0600.11";
                // Segments are scanned in reply order, so an <ERROR> segment stops the scan before
                // any door segments that follow it.
                string[] doors = Results.Split('|');
                FOR_MXLIB._ernum = "IACD0600.12";

                foreach (string possibleDoor in doors)
                {
                    FOR_MXLIB._ernum = "IACD0600.13";
                    int ix = possibleDoor.ToUpper().IndexOf("<ERROR>");
                    FOR_MXLIB._ernum = "IACD0600.14";
                    if (ix > -1)
                    {
                        // Logs the segment from the <ERROR> tag onward at level 2.
                        _xRelay.UpdateStatus(2, "Request Doors " + possibleDoor.Substring(ix));
                        FOR_MXLIB._ernum = "IACD0600.15";
                        break;
                    }

                    if (possibleDoor.ToUpper().Contains("<DOORSTATUS>"))
                    {
                        FOR_MXLIB._ernum = "IACD0600.16";
                        int numElements = 0;
                        int ix4DSTATUS0 = (-1);
                        int numAlarmStatuses = 0;
                        // numElements, returned by ref, bounds the loop. statusAy.Length is
                        // checked separately before the three offsets are read.
                        string[] statusAy = MyTcpClient.serverMessage_Split(possibleDoor, ref numElements);

                        FOR_MXLIB._ernum = "IACD0600.17";
                        // Accepts the first DOORSTATUS element that has at least six elements
                        // after it. Alarm texts found later are counted, up to nine, only for the
                        // note below. Example: with 10 elements and DOORSTATUS at index 2, 2+6=8
                        // is below 10 so it is accepted; at index 4, 10 is not below 10 and it is
                        // passed over.
                        for (int i2 = 0; i2 < numElements && numAlarmStatuses < 9; i2++)
                        {
                            if (ix4DSTATUS0 == -1 && statusAy[i2].ToUpper().Trim().Equals("DOORSTATUS") && i2 + 6 < statusAy.Length)
                            {
                                ix4DSTATUS0 = i2;
                            }
                            else if (ix4DSTATUS0 > -1 && this.isAlarmStatus(statusAy[i2]))
                            {
                                numAlarmStatuses++;
                            }
                        }

                        FOR_MXLIB._ernum = "IACD0600.18";
                        // Without an accepted marker the segment is ignored and the scan moves on.
                        if (ix4DSTATUS0 > -1)
                        {
                            if (numAlarmStatuses > 0)
                            {
                                _xRelay.UpdateStatLine(4, "NOTE: numAlarmStatuses == " + numAlarmStatuses.ToString());
                            }

                            // Both video ids come from the system name shown on the main form, not
                            // from the reply, so every door gets the same id. The description is
                            // the door name plus " Area".
                            string video_id = FormMain._textBoxSystemNameSmartCli_Text;
                            string name = statusAy[ix4DSTATUS0 + (int)DOORSTATUS.doorname];
                            string description = name + " Area";
                            string state = milestoneDoorState(statusAy[ix4DSTATUS0 + (int)DOORSTATUS.doorstatus]);
                            string mode = milestoneDoorMode(statusAy[ix4DSTATUS0 + (int)DOORSTATUS.doormode]);
                            doorSrc = new doorSrc(video_id, video_id, description, description, name, name, state, mode);
                            // Stops at the first door built; any later segments are ignored.
                            break;
                        }
                        FOR_MXLIB._ernum = "IACD0600.19";

                    }
                    else if (possibleDoor.ToUpper().Contains("<END DOORSTATUS>"))
                    {
                        // The end marker closes the listing, and nothing after it is read.
                        FOR_MXLIB._ernum = "IACD0600.1A";
                        break;
                    }
                }
                FOR_MXLIB._ernum = "IACD0600.1B";
                return doorSrc;
            }

            /// <summary>
            /// Parses the all-doors query the same way as ACGetDoor but collects one doorSrc per
            /// accepted segment. An error segment or the end marker stops the scan and returns what
            /// was gathered so far, which may be an empty list.
            /// </summary>
            public List<doorSrc> ACGetDoors(bool disconnectWhenDone)
            {
                _xRelay.UpdateStatus(3, "1. ACGetDoors Starting." + Environment.NewLine);
                List<doorSrc> doorSrcL = new List<doorSrc>();
                string commandStr = "<LOGON><u><p>|" + "<QUERY><ALL DOORS>|";
                string logOnAcceptOrMsg = "";
                Boolean infoLoggingEnabled = false;
                localSrvrTCP.handleACLogin(_user, _pass, ref commandStr, ref logOnAcceptOrMsg, ref infoLoggingEnabled);
                _xRelay.UpdateStatus(4, "2. ACGetDoors handleACLogin(" + logOnAcceptOrMsg + " : " + infoLoggingEnabled.ToString() + ")" + Environment.NewLine);
                _xRelay.UpdateStatus(5, "2. ACGetDoors handleACLogin(" + commandStr + ")" + Environment.NewLine);
                FOR_MXLIB._ernum = "IACD0580";

                _callerId = "doors";
                string Results = sendCommandToRecipient(20000, this._tcpMelraviaCli, commandStr, this._xRelay, disconnectWhenDone, 4);
                _xRelay.UpdateStatLine(3, "Results.Length = " + Results.Length.ToString());
                _xRelay.UpdateStatLine(4, "GetDoorsResults: " + Results);

                FOR_MXLIB._ernum = "IACD0600.20";
                _xRelay.UpdateStatSplit(3, "QUERY ALL DOORS Results", Results, '|');

                FOR_MXLIB._ernum = "IACD0600.21";
                String[] doorsAy = Results.Split('|');
                FOR_MXLIB._ernum = "IACD0600.22";
                foreach (String s in doorsAy)
                {
                    FOR_MXLIB._ernum = "IACD0600.23";
                    int ix1 = s.ToUpper().IndexOf("<ERROR>");
                    if (ix1 > -1)
                    {
                        _xRelay.UpdateStatus(2, "Request Doors " + s.Substring(ix1));
                        FOR_MXLIB._ernum = "IACD0600.24";
                        break;
                    }

                    if (s.ToUpper().Contains("<DOORSTATUS>"))
                    {
                        FOR_MXLIB._ernum = "IACD0600.25";
                        int numElements = 0;
                        int ix4DSTATUS0 = (-1);
                        int numAlarmStatuses = 0;
                        string[] statusAy = MyTcpClient.serverMessage_Split(s, ref numElements);
                        // Same marker rule and alarm count as in ACGetDoor, applied to each
                        // segment on its own.
                        for (int i2 = 0; i2 < numElements && numAlarmStatuses < 9; i2++)
                        {
                            if (ix4DSTATUS0 == -1 && statusAy[i2].ToUpper().Trim().Equals("DOORSTATUS") && i2 + 6 < statusAy.Length)
                            {
                                ix4DSTATUS0 = i2;
                            }
                            else if (ix4DSTATUS0 > -1 && this.isAlarmStatus(statusAy[i2]))
                            {
                                numAlarmStatuses++;
                            }
                        }
                        if (ix4DSTATUS0 > -1)
                        {
                            if (numAlarmStatuses > 0)
                            {
                                _xRelay.UpdateStatLine(4, "NOTE: numAlarmStatuses == " + numAlarmStatuses.ToString());
                            }

                            string video_id = FormMain._textBoxSystemNameSmartCli_Text;
                            string name = statusAy[ix4DSTATUS0 + (int)DOORSTATUS.doorname];
                            string description = name + " Area";
                            string state = milestoneDoorState(statusAy[ix4DSTATUS0 + (int)DOORSTATUS.doorstatus]);
                            string mode = milestoneDoorMode(statusAy[ix4DSTATUS0 + (int)DOORSTATUS.doormode]);
                            // Each segment adds at most one door, because only its first accepted
                            // marker is used.
                            doorSrcL.Add(new doorSrc(video_id, video_id, description, description, name, name, state, mode));
                        }
                    }
                    else if (s.ToUpper().Contains("<END DOORSTATUS>"))
                    {
                        break;
                    }
                }
                FOR_MXLIB._ernum = "IACD0600.2Z";
                return doorSrcL;
            }

            /// <summary>
            /// Maps a status by its first four characters, case-sensitive. 'OPEN' or 'OPENED' gives
            /// OPENED and 'CLOSED' gives CLOSED. 'ajar', 'OPN' or any text shorter than four
            /// characters gives UNKNOWN.
            /// </summary>
            private string milestoneDoorState(string doorState)
            {
                // Guards Substring(0, 4), which throws for text shorter than four characters.
                if (doorState.Length < 4) return "UNKNOWN";
                switch (doorState.Substring(0, 4))
                {
                    case "OPEN": return "OPENED";
                    case "CLOS": return "CLOSED";
                }
                return "UNKNOWN";
            }
            /// <summary>
            /// Maps a mode by its first four characters. 'LOCAL' (LOCA) counts as NORMAL while
            /// 'LOCKDOWN' (LOCK) gives LOCKDOWN, so the fourth character tells them apart. DISA,
            /// STAN and any unlisted prefix all give UNKNOWN.
            /// </summary>
            private string milestoneDoorMode(string doorMode)
            {
                if (doorMode.Length < 4) return "UNKNOWN";
                switch (doorMode.Substring(0, 4))
                {
                    case "NORM": return "NORMAL";
                    case "LOCA": return "NORMAL";
                    case "LOCK": return "LOCKDOWN";
                    case "UNLO": return "UNLOCKED";
                    case "ADMI": return "ADMIT";
                    case "DISA": return "UNKNOWN";
                    case "STAN": return "UNKNOWN";
                }
                return "UNKNOWN";
            }
            /// <summary>
            /// True when the trimmed, upper-cased text equals one whole alarm text: ' alarm tamper
            /// ' matches, 'ALARM TAMPER 2' does not.
            /// </summary>
            public bool isAlarmStatus(string possiblyAlarmStat)
            {
                foreach (string alarmStat in alarmStatAy)
                {
                    if (possiblyAlarmStat.ToUpper().Trim().Equals(alarmStat))
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// Returns one page of full user records. Block 1 sends the all-ids query and caches
            /// the reply; each page then asks the server for each id's details and, when found, its
            /// picture. blockNum is advanced for the caller, and moreUsers is cleared on the last
            /// page or when the user aborts.
            /// </summary>
            public List<acmUser> ACUserCredentials(bool disconnectWhenDone, int usersPerBlock, ref int blockNum, ref Boolean moreUsers)
            {
                _xRelay.UpdateStatus(3, "1. UserCredentials Starting." + Environment.NewLine);
                List<acmUser> retList = new List<acmUser>();

                string commandStr = "<LOGON><u><p>|" + "<QUERY><ALL IDFILE>|";

                string logOnAcceptOrMsg = "";
                Boolean infoLoggingEnabled = false;
                localSrvrTCP.handleACLogin(_user, _pass, ref commandStr, ref logOnAcceptOrMsg, ref infoLoggingEnabled);
                _xRelay.UpdateStatus(4, "2. ACUserCredentials handleACLogin(" + logOnAcceptOrMsg + " : " + infoLoggingEnabled.ToString() + ")" + Environment.NewLine);
                _xRelay.UpdateStatus(5, "2. ACUserCredentials handleACLogin(" + commandStr + ")" + Environment.NewLine);
                _callerId = "User";

                // Only block 1 fetches the id list from the server. A higher block number pages
                // through whatever an earlier listing cached, or through the empty initial string.
                if (blockNum == 1)
                {
                    _resultsInitUserList = sendCommandToRecipient(100000, this._tcpMelraviaCli, commandStr,
                                                         this._xRelay, disconnectWhenDone, 4);
                }

                // blockNum++ passes the current page number and leaves the caller's ref at the
                // next one, so repeated calls walk 1, 2, 3.
                List<String> userIdLs = this.getMelraviaUserIds(_resultsInitUserList, usersPerBlock, blockNum++, ref moreUsers);
                for (int i = 0; i < userIdLs.Count && i < usersPerBlock; i++)
                {
                    string userIdStr = userIdLs[i];
                    acmUser userCred = new acmUser("", "", "", "", "");

                    // Keeps the link open between users and applies disconnectWhenDone only to the
                    // last id of the page. For that id both the details and the picture request
                    // use it, so the picture request reconnects if the first one closed the link.
                    bool disconnect = ((i + 1) < userIdLs.Count) ? false : disconnectWhenDone;
                    // A user whose details are not found, or who fails the tilde check, is left
                    // out. The picture result does not decide whether the user is added.
                    if (this.askMelraviaForUser(userIdStr, disconnect, ref userCred, true))
                    {
                        this.askMelraviaForUserPic(userIdStr, disconnect, ref userCred);

                        retList.Add(userCred);
                    }
                    // The form's abort flag is checked after each user and reset here, so the next
                    // run does not start aborted.
                    if (FormMain._buttonReqUsersAborted)
                    {
                        FormMain._buttonReqUsersAborted = false;
                        _xRelay.UpdateStatLine(3, "*** reqUsers Aborted By User! *******");
                        moreUsers = false;
                        break;
                    }
                }

                return retList;
            }
            /// <summary>
            /// Quick listing: one query returns names, credential id and picture file for each
            /// user, so no per-user requests are sent. Paging works as in ACUserCredentials, and
            /// block 1 of either method replaces the cache both of them read.
            /// </summary>
            public List<acmUser> ACUserCredentialsQuick(bool disconnectWhenDone, int usersPerBlock, ref int blockNum, ref Boolean moreUsers)
            {
                _xRelay.UpdateStatus(3, "1. ACUserCredentialsQuick Starting." + Environment.NewLine);

                string commandStr = "<LOGON><u><p>|" + "<QUERY><" + PASHARE.FOR_PANRServ._quickReqUsersTag + ">|";

                string logOnAcceptOrMsg = "";
                Boolean infoLoggingEnabled = false;
                localSrvrTCP.handleACLogin(_user, _pass, ref commandStr, ref logOnAcceptOrMsg, ref infoLoggingEnabled);
                _xRelay.UpdateStatus(4, "2. ACUserCredentialsQuick handleACLogin(" + logOnAcceptOrMsg + " : " + infoLoggingEnabled.ToString() + ")" + Environment.NewLine);
                _xRelay.UpdateStatus(5, "2. ACUserCredentialsQuick handleACLogin(" + commandStr + ")" + Environment.NewLine);
                _callerId = "QUser";

                if (blockNum == 1)
                {
                    _resultsInitUserList = sendCommandToRecipient(100000, this._tcpMelraviaCli, commandStr,
                                                         this._xRelay, disconnectWhenDone, 4);
                }

                return this.getMelraviaUserIdsQuick(_resultsInitUserList, usersPerBlock, blockNum++, ref moreUsers);

            }

            /// <summary>
            /// Fetches one user's details and then the picture. When the details are not found it
            /// returns the blank record built here rather than null, so callers receive empty
            /// strings.
            /// </summary>
            public acmUser ACUserCredential(bool disconnectWhenDone, string credentialHolderId)
            {
                _xRelay.UpdateStatus(3, "1. UserCredential(" + (credentialHolderId ?? "null") + ") Starting." + Environment.NewLine);

                acmUser userCred = new acmUser("", "", "", "", "");
                bool disconnect = disconnectWhenDone;
                if (this.askMelraviaForUser(credentialHolderId, disconnect, ref userCred, true))
                {
                    this.askMelraviaForUserPic(credentialHolderId, disconnect, ref userCred);

                    return userCred;
                }
                return userCred;
            }
            /// <summary>
            /// True if any search string occurs in str. With matchCase false both sides are
            /// upper-cased, so 'admit door 3' matches 'ADMIT'.
            /// </summary>
            static bool containsAny(string str, String[] searchForAy, bool matchCase)
            {
                foreach (String searchFor in searchForAy)
                {
                    if (matchCase ? str.Contains(searchFor) : str.ToUpper().Contains(searchFor.ToUpper()))
                    {
                        return true;
                    }
                }
                return false;
            }
            /// <summary>
            /// A command containing any of these words, in any case, has its reply read in
            /// ACSendCommand; other commands are sent without reading a reply.
            /// </summary>
            string[] ACSendCommandsTryResponseAy = { "ADMIT" };
            /// <summary>
            /// Writes one raw command line, connecting first if needed. The caller's text goes
            /// through handleACLogin by ref like the query commands. Returns false only when the
            /// write or the reply read throws; a failed connect is only logged. The link is closed
            /// afterwards only on success with disconnectWhenDone.
            /// </summary>
            public bool ACSendCommand(string cmd, bool disconnectWhenDone)
            {
                int sentToUpdtLevel = 3;
                this._xRelay.UpdateStatus(sentToUpdtLevel, "1. ACSendCommand Starting: " + cmd + Environment.NewLine);

                if (!this._tcpMelraviaCli.isConnected())
                {
                    if (this._tcpMelraviaCli.Connect(this._hostName, this._hostPort, false, sentToUpdtLevel))
                    {
                        this._xRelay.UpdateStatus(sentToUpdtLevel, "**** _acClient.Connect(Connected!)" + Environment.NewLine);
                    }
                    else
                    {
                        this._xRelay.UpdateStatus(sentToUpdtLevel, "**** _acClient.Connect(Not Connected)" + Environment.NewLine);
                    }
                }
                string logOnAcceptOrMsg = "";
                Boolean infoLoggingEnabled = false;
                localSrvrTCP.handleACLogin(_user, _pass, ref cmd, ref logOnAcceptOrMsg, ref infoLoggingEnabled);
                _xRelay.UpdateStatus(sentToUpdtLevel, "2. ACSendCommand handleACLogin(" + logOnAcceptOrMsg + " : " + infoLoggingEnabled.ToString() + ")" + Environment.NewLine);
                _callerId = "cmd";
                try
                {

                    // The command goes out as one line and is flushed at once, before the reply
                    // wait starts.
                    this._tcpMelraviaCli._streamWriter.WriteLine(cmd);
                    this._tcpMelraviaCli._streamWriter.Flush();

                    int milSecPerChar = 350;
                    // First wait: up to 350 ms for any reply data, polling every 20 ms. If nothing
                    // arrives, the read loop below does not run and an empty line is logged.
                    DateTime quitAfterDate = DateTime.Now.AddMilliseconds(milSecPerChar);
                    if(containsAny(cmd, ACSendCommandsTryResponseAy, false))
                    {
                        while (true)
                        {
                            if ( ! _tcpMelraviaCli._stream.DataAvailable
                                 && quitAfterDate > DateTime.Now
                               )
                            {
                                Thread.Sleep(20);
                                continue;
                            }
                            break;
                        }
                        // Reply characters are kept in a 300-character buffer and logged as one
                        // line.
                        char[] data = new char[300];
                        int nextChar = 0;
                        // Reads one character at a time; chars the reader already holds count as
                        // waiting. After each character the 350 ms window restarts, so the reply
                        // counts as complete once the stream stays idle for 350 ms.
                        while (_tcpMelraviaCli._stream.DataAvailable || (nextChar > 0 && _tcpMelraviaCli._streamReader.Peek() >= 0))
                        {
                            char[] oneC = new char[1];
                            int numRead = _tcpMelraviaCli._streamReader.ReadBlock(oneC, 0, 1);
                            if (numRead > 0)
                            {
                                data[nextChar++] = oneC[0];
                            }
                            quitAfterDate = DateTime.Now.AddMilliseconds(milSecPerChar);
                            while (true)
                            {
                                if ( ! _tcpMelraviaCli._stream.DataAvailable && _tcpMelraviaCli._streamReader.Peek() < 0
                                     && quitAfterDate > DateTime.Now
                                   )
                                {
                                    Thread.Sleep(20);
                                    continue;
                                }
                                break;
                            }
                        }
                        // The reply is only logged; the return value does not depend on its
                        // content.
                        _xRelay.UpdateStatLine(3, new string(data, 0, nextChar));
                    }
                }
                catch (Exception e)
                {
                    this._xRelay.UpdateStatus(2, "3. ACSendCommand Exception(" + e.Message + ")" + Environment.NewLine);
                    return false;
                }
                // Reached only when no exception was thrown; the exception path returns with the
                // connection still open.
                if (disconnectWhenDone)
                {
                    this._tcpMelraviaCli.Disconnect();
                }
                _xRelay.UpdateStatus(5, "3. ACSendCommand(" + cmd + ")" + Environment.NewLine);
                return true;
            }

            /// <summary>
            /// Slices one page of the cached id-list reply. It examines segments from
            /// usersPerBlock*(blockNum-1) up to, but not including, usersPerBlock*blockNum, and
            /// each '&lt;ALL IDFILE&gt;' segment adds the element after that tag. Paging counts
            /// reply segments, not ids, so logon or other segments inside a window make that page
            /// shorter. Example: usersPerBlock 50 and blockNum 2 examine segments 50 to 99, and a
            /// reply of 100 segments or fewer clears moreUsers.
            /// </summary>
            List<string> getMelraviaUserIds(string QUERY_ALL_IDFILE_Results, int usersPerBlock, int blockNum, ref Boolean moreUsers)
            {
                List<string> retList = new List<string>();

                _xRelay.UpdateStatus(3, "User Id List: ");

                String[] userCredsAy = QUERY_ALL_IDFILE_Results.Split('|');

                int startPos = usersPerBlock * (blockNum - 1);
                int endPos = startPos + usersPerBlock;

                // An <ERROR> or end-marker segment ends this page early. moreUsers still depends
                // only on the total segment count.
                for (int k = startPos; k < userCredsAy.Length && k < endPos; k++)
                {
                    String s = userCredsAy[k];
                    int ix1 = s.ToUpper().IndexOf("<ERROR>");
                    if (ix1 > -1)
                    {
                        _xRelay.UpdateStatus(2, Environment.NewLine + "Request All Credentials ERROR: " + s.Substring(ix1));
                        break;
                    }

                    if (s.ToUpper().Contains("<ALL IDFILE>"))
                    {
                        int numElements = 0;
                        string[] elementAy = MyTcpClient.serverMessage_Split(s, ref numElements);

                        for (int i8 = 0; i8 < numElements; i8++)
                        {
                            int i9 = i8 + 1;
                            // Every ALL IDFILE element in the segment that has a following element
                            // adds that element as an id.
                            if (elementAy[i8].ToUpper().Equals("ALL IDFILE") && i9 < elementAy.Length)
                            {
                                retList.Add(elementAy[i9]);
                                _xRelay.UpdateStatus(3, FOR_ACM._TILDE_STR + "<" + elementAy[i9] + ">");
                            }
                        }
                    }
                    else if (s.ToUpper().Contains("<END IDFILE>"))
                    {
                        break;
                    }
                }

                _xRelay.UpdateStatus(3, MXSHARE.FOR_ACM._TILDE_STR + Environment.NewLine);

                if (userCredsAy.Length <= endPos)
                {
                    moreUsers = false;
                }

                return retList;
            }
            /// <summary>
            /// Builds acmUser records straight from the quick listing. After each tag element, +1
            /// is the last name, +2 the first name, +4 the credential id and +5 the picture file;
            /// +3 is not read. Elements missing at the end of a segment leave the placeholder
            /// values set in the constructor.
            /// </summary>
            List<acmUser> getMelraviaUserIdsQuick(string QUERY_ALL_IDFILE_Results, int usersPerBlock, int blockNum, ref Boolean moreUsers)
            {
                List<acmUser> retList = new List<acmUser>();

                _xRelay.UpdateStatLine(3, "User Id List: ");

                String[] userCredsAy = QUERY_ALL_IDFILE_Results.Split('|');

                // Same paging arithmetic as getMelraviaUserIds: the block covers segments
                // usersPerBlock*(blockNum-1) up to, but not including, usersPerBlock*blockNum.
                int startPos = usersPerBlock * (blockNum - 1);
                int endPos = startPos + usersPerBlock;

                for (int k = startPos; k < userCredsAy.Length && k < endPos; k++)
                {
                    String s = userCredsAy[k];
                    int ix1 = s.ToUpper().IndexOf("<ERROR>");
                    if (ix1 > -1)
                    {
                        _xRelay.UpdateStatus(2, Environment.NewLine + "Request All Credentials ERROR: " + s.Substring(ix1));
                        break;
                    }

                    if (s.ToUpper().Contains("<" + PASHARE.FOR_PANRServ._quickReqUsersTag + ">"))
                    {
                        int numElements = 0;
                        string[] elementAy = MyTcpClient.serverMessage_Split(s, ref numElements);

                        for (int i8 = 0; i8 < numElements; i8++)
                        {
                            if (elementAy[i8].ToUpper().Equals(PASHARE.FOR_PANRServ._quickReqUsersTag) && i8 + 1 < elementAy.Length)
                            {
                                acmUser acmUser = new acmUser("", "?", "?", "?", "?");
                                int ix_lastNameLoc = i8 + 1;  //LastName          
                                int ix_firstNameLoc = i8 + 2; //FirstName         
                                int ix_credIdLoc = i8 + 4;    //CredentialIdNum  
                                int ix_picFileLoc = i8 + 5;    //PicFile          

                                if (ix_lastNameLoc < elementAy.Length) { acmUser.lastName = elementAy[ix_lastNameLoc]; }
                                if (ix_firstNameLoc < elementAy.Length) { acmUser.firstName = elementAy[ix_firstNameLoc]; }
                                // Old style: first letter of the first name, then whatever
                                // idInitials holds from the constructor, then first letter of the
                                // last name.
                                if (_USEOLDINITALS4idInitials)
                                {
                                    acmUser.idInitials = (elementAy[ix_firstNameLoc].Length > 0 ? elementAy[ix_firstNameLoc].Substring(0, 1) : "") + acmUser.idInitials + (elementAy[ix_lastNameLoc].Length > 0 ? elementAy[ix_lastNameLoc].Substring(0, 1) : "");
                                }
                                else
                                {
                                    // Default style uses the credential id as idInitials, or
                                    // 'notSupplied' when the segment is too short to hold it.
                                    acmUser.idInitials = (ix_credIdLoc < elementAy.Length) ? elementAy[ix_credIdLoc] : "notSupplied";
                                }
                                if (ix_credIdLoc < elementAy.Length) { acmUser.userIdString = elementAy[ix_credIdLoc]; }
                                if (ix_picFileLoc < elementAy.Length) { acmUser.picFile = elementAy[ix_picFileLoc]; }

                                retList.Add(acmUser);
                                _xRelay.UpdateStatLine(3, s);
                            }
                        }
                    }
                    else if (s.ToUpper().Contains("<END " + PASHARE.FOR_PANRServ._quickReqUsersTag + ">"))
                    {
                        break;
                    }
                }

                // moreUsers is cleared once this window reaches or passes the last segment, even
                // if the window held no users.
                if (userCredsAy.Length <= endPos)
                {
                    moreUsers = false;
                }

                return retList;
            }
            /// <summary>
            /// A name starting with '~' is accepted only if the rest, trimmed and upper-cased,
            /// equals one entry of the '~'-separated list in FormMain._tildaUsers. Example: the
            /// list '~ops~guard' splits into '', 'OPS' and 'GUARD', so '~Guard' passes and '~Admin'
            /// does not. A name without a leading '~' returns false.
            /// </summary>
            public bool isTildaUser(string possibleTildaUser)
            {
                if (possibleTildaUser.Substring(0, 1).Equals("~"))
                {
                    String possibleTildaUserUC = possibleTildaUser.Trim().ToUpper();
                    string[] allowableTildaUserAy = FormMain._tildaUsers.ToUpper().Split('~');
                    foreach (string allowableTildaUser in allowableTildaUserAy)
                    {
                        if (possibleTildaUserUC.Substring(1).Equals(allowableTildaUser.Trim()))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            /// <summary>
            /// Requests one user's id-file record and fills first name, last name, id and
            /// idInitials. Returns true only when an IDFILE element with at least four following
            /// elements is found and the last name passes the tilde check. Only the first segment
            /// containing &lt;IDFILE&gt; is examined.
            /// </summary>
            public bool askMelraviaForUser(string userIdString, bool disconnectWhenDone, ref acmUser user, bool havePaDoLogin)
            {
                string commandStr;

                // With havePaDoLogin false an extra tag element is added to the query; both
                // callers in this class pass true.
                if (havePaDoLogin)
                {
                    commandStr = "<LOGON><u><p>|" + "<QUERY><IDFILE><" + userIdString + ">|";
                }
                else
                {
                    commandStr = "<LOGON><u><p>|" + "<QUERY><IDFILE><" + userIdString + "><" + PASHARE.FOR_PANRServ._reqReqUsersNoLoginNeeded + ">|";
                }

                string logOnAcceptOrMsg = "";
                Boolean infoLoggingEnabled = false;
                localSrvrTCP.handleACLogin(_user, _pass, ref commandStr, ref logOnAcceptOrMsg, ref infoLoggingEnabled);
                _xRelay.UpdateStatus(4, "2. askMelraviaForUser handleACLogin(" + logOnAcceptOrMsg + " : " + infoLoggingEnabled.ToString() + ")" + Environment.NewLine);
                _callerId = userIdString;

                string Results = sendCommandToRecipient(20000, this._tcpMelraviaCli, commandStr, this._xRelay, disconnectWhenDone, 4);
                // When the logon acknowledgement is present, the log shows only the text after it,
                // keeping the logon part out of the per-user line.
                String LOGON_ACCEPTED = "LOGON ACCEPTED>||";
                int logonAcceptedIx = Results.IndexOf(LOGON_ACCEPTED);
                if (logonAcceptedIx > -1)
                {
                    _xRelay.UpdateStatLine(3, "User " + userIdString + ": " + Results.Substring(logonAcceptedIx + LOGON_ACCEPTED.Length));
                }
                else
                {
                    _xRelay.UpdateStatLine(3, "User " + userIdString + ": " + Results);
                }

                string[] serverMsgPartsAy = Results.Split('|');
                foreach (string serverMsgPart in serverMsgPartsAy)
                {
                    int errIx = serverMsgPart.ToUpper().IndexOf("<ERROR>");
                    if (errIx > -1)
                    {
                        _xRelay.UpdateStatus(2, "Request " + userIdString + " Credentials: " + serverMsgPart.Substring(errIx));
                        break;
                    }

                    if (serverMsgPart.ToUpper().Contains("<IDFILE>"))
                    {
                        int numElements = 0;
                        string[] elementAy = MyTcpClient.serverMessage_Split(serverMsgPart, ref numElements);
                        for (int x = 0; x < numElements; x++)
                        {
                            int xp1 = x + 1;
                            int xp2 = x + 2;
                            int xp3 = x + 3;
                            int xp4 = x + 4;

                            // Element layout after IDFILE: +1 last name, +2 first name, +3 a
                            // middle part used only for old-style initials, and +4 the id, which
                            // is compared with the requested id.
                            if (elementAy[x].ToUpper().Equals("IDFILE") && xp4 < numElements && xp4 < elementAy.Length)
                            {
                                // A last name containing '~' anywhere rejects the user unless
                                // isTildaUser allows it. isTildaUser also needs '~' as the first
                                // character, so 'Lee~' is rejected.
                                if (elementAy[xp1].Contains("~") && !this.isTildaUser(elementAy[xp1]))
                                {
                                    return false;
                                }
                                String usrIdStrX = elementAy[xp4];

                                // A mismatched id is only logged; the record is still filled using
                                // the requested id.
                                if (!usrIdStrX.Equals(userIdString))
                                {
                                    _xRelay.UpdateStatLine(3, "Warning: Id mismatch on (" + userIdString + ")");
                                }

                                if (_USEOLDINITALS4idInitials)
                                {
                                    // Example: first name 'Ana', middle 'M' and last name 'Ruiz'
                                    // give 'AMR'.
                                    user.idInitials = (elementAy[xp2].Length > 0 ? elementAy[xp2].Substring(0, 1) : "") + elementAy[xp3] + (elementAy[xp1].Length > 0 ? elementAy[xp1].Substring(0, 1) : "");
                                }
                                else
                                {
                                    user.idInitials = userIdString;
                                }
                                user.firstName = elementAy[xp2];
                                user.lastName = elementAy[xp1];
                                user.userIdString = userIdString;
                                return true;
                            }
                        }
                        // Stops after the first <IDFILE> segment, even if it held no usable
                        // record.
                        break;
                    }
                }

                return false;
            }

            /// <summary>
            /// Requests one user's image record and stores the second element after the tag in
            /// user.picFile. Other fields are left alone, and a false result leaves picFile as it
            /// was.
            /// </summary>
            public bool askMelraviaForUserPic(string userIdString, bool disconnectWhenDone, ref acmUser user)
            {
                string commandStr = "<LOGON><u><p>|" + "<QUERY><IDFILE IMAGES><" + userIdString + ">|";

                string logOnAcceptOrMsg = "";
                Boolean infoLoggingEnabled = false;
                localSrvrTCP.handleACLogin(_user, _pass, ref commandStr, ref logOnAcceptOrMsg, ref infoLoggingEnabled);
                _xRelay.UpdateStatus(4, "2. askMelraviaForUserPic handleACLogin(" + logOnAcceptOrMsg + " : " + infoLoggingEnabled.ToString() + ")" + Environment.NewLine);
                _callerId = userIdString;

                string Results = sendCommandToRecipient(20000, this._tcpMelraviaCli, commandStr, this._xRelay, disconnectWhenDone, 4);
                String LOGON_ACCEPTED = "LOGON ACCEPTED>||";
                int logonAcceptedIx = Results.IndexOf(LOGON_ACCEPTED);
                if (logonAcceptedIx > -1)
                {
                    _xRelay.UpdateStatLine(3, "User " + userIdString + ": " + Results.Substring(logonAcceptedIx + LOGON_ACCEPTED.Length));
                }
                else
                {
                    _xRelay.UpdateStatLine(3, "User " + userIdString + ": " + Results);
                }

                string[] serverMsgPartsAy = Results.Split('|');
                foreach (string serverMsgPart in serverMsgPartsAy)
                {
                    int errIx = serverMsgPart.ToUpper().IndexOf("<ERROR>");
                    if (errIx > -1)
                    {
                        _xRelay.UpdateStatus(2, "Request " + userIdString + " Credentials: " + serverMsgPart.Substring(errIx));
                        break;
                    }
                    if (serverMsgPart.ToUpper().Contains("<IDFILE IMAGES>"))
                    {
                        int numElements = 0;
                        string[] elementAy = MyTcpClient.serverMessage_Split(serverMsgPart, ref numElements);
                        for (int x = 0; x < numElements; x++)
                        {
                            int xp1 = x + 1;
                            int xp2 = x + 2;

                            // The picture reference is the second element after "IDFILE IMAGES",
                            // and the first is checked for '~' like the last name in
                            // askMelraviaForUser. Only the first matching segment is examined.
                            if (elementAy[x].ToUpper().Equals("IDFILE IMAGES") && xp1 < numElements && xp2 < numElements)
                            {
                                if (elementAy[xp1].Contains("~") && !this.isTildaUser(elementAy[xp1]))
                                {
                                    return false;
                                }

                                user.picFile = elementAy[xp2];
                                return true;
                            }
                        }
                        break;
                    }
                }

                return false;
            }
            /// <summary>
            /// Shared transport for all queries: makes sure there is a connection, sends the
            /// command and waits for the reply, with at most two attempts. Returns the reply text,
            /// or 'no results' when sendStrGetReply leaves it unchanged.
            /// </summary>
            public string sendCommandToRecipient(int readByBytesBUFSIZ, MyTcpClient tcpCli, string serverMessage, XRelay xRelay, bool disconnectWhenDone, int sentToUpdtLevel)
            {
                FOR_MXLIB._ernum = "IAC0810";
                _xRelay.UpdateStatus(4, "**** _acClient.Connect(" + _hostName + ", " + _hostPort + ")" + Environment.NewLine);
                // Connect is tried only when not already connected. A failed connect is logged and
                // the send still follows; if that send fails, the reconnect-and-retry path below
                // runs.
                if (tcpCli.isConnected() || (tcpCli.Connect(_hostName, _hostPort, false, 5)))
                {
                    _xRelay.UpdateStatus(4, "**** _acClient.Connect(Connected!)" + Environment.NewLine);
                }
                else
                {
                    _xRelay.UpdateStatus(3, "**** _acClient.Connect(Not Connected)" + Environment.NewLine);
                }

                // Reports the state of the instance's own client, which is the one both kinds of
                // caller in this class pass as tcpCli.
                if (this._tcpMelraviaCli.isConnected())
                {
                    _xRelay.UpdateStatus(Melravia_AC.slp_900, "CAR_ON");
                }
                else
                {
                    _xRelay.UpdateStatus(Melravia_AC.slp_900, "CAR_OFF");
                }

                Boolean statusWasSent = false;
                string resultsStr = "no results";
                // A successful first attempt ends the loop, so a second attempt only follows a
                // failure.
                for (int attempt = 1; !statusWasSent && attempt <= 2; attempt++)
                {
                    resultsStr = "no results";
                    FOR_MXLIB._ernum = "IAC0812";
                    string resTyp = "Send: ";
                    if (attempt > 1) { resTyp = "Re-send: "; }
                    _xRelay.UpdateStatus(4, resTyp + serverMessage + Environment.NewLine);
                    // The last sendStrGetReply argument is 2 on the first attempt and 12 on the
                    // retry.
                    int readTimeoutValForTcpCliFWP2017APR25 = ((attempt == 1) ? 2 : 2 + 10);
                    // For the ALL USERWITHIMAGE query the first attempt passes 1800, and the retry
                    // passes null in place of the command with 60 as the last argument.
                    if (attempt > 1 && serverMessage.Contains("<QUERY><ALL USERWITHIMAGE>"))
                    {
                        int readTimeOutMULTIPLIER = 60;
                        statusWasSent = tcpCli.sendStrGetReply(readByBytesBUFSIZ, null, ref resultsStr,
                                                                                          "SendCmdToRecip", 
                                                                                          sentToUpdtLevel, 
                                                                                          readTimeOutMULTIPLIER);
                    }
                    else
                    {
                        statusWasSent = tcpCli.sendStrGetReply(readByBytesBUFSIZ, serverMessage, ref resultsStr,
                                                                                          "SendCmdToRecip", 
                                                                                          sentToUpdtLevel, 
                                                                                          (serverMessage.Contains("<QUERY><ALL USERWITHIMAGE>")
                                                                                                        ? 1800
                                                                                                        : readTimeoutValForTcpCliFWP2017APR25));
                    }
                    if (MyTcpClient._DBUGMSG2016SEP30)
                    {
                        _xRelay.UpdateStatLine(1, "[DBMSEP30].after: sendStrGetReply(3)");
                    }

                    if (statusWasSent)
                    {
                        break;
                    }

                    // Resets the link before the retry: disconnect, a 50 ms pause, then reconnect.
                    // The reconnect result is not checked here.
                    tcpCli.Disconnect();
                    Thread.Sleep(50);
                    _xRelay.UpdateStatLine(1, "Reconnecting: addr[" + _hostName + "] port[" + _hostPort + "]");
                    tcpCli.Connect(_hostName, _hostPort, false, 5);
                }

                _xRelay.UpdateStatus(4, "Recv: " + resultsStr + Environment.NewLine);

                // Disconnects whether or not a reply arrived; the progress code then carries
                // _callerId, for example IAC0815[User].
                if (disconnectWhenDone)
                {
                    FOR_MXLIB._ernum = "IAC0814";
                    tcpCli.Disconnect();
                    FOR_MXLIB._ernum = "IAC0815[" + _callerId + "]";
                }
                else
                {
                    FOR_MXLIB._ernum = "IAC0816";
                }
                return resultsStr;
            }
            /// <summary>
            /// Fixed branding values for the about box; none of these depend on the connection or
            /// the server.
            /// </summary>
            public string imageLogo1_FileName()
            {
                return "IM-ACX_logo.jpg";
            }
            public int imageLogo1_Width()
            {
                return 620;
            }
            public int imageLogo1_TopPad()
            {
                return 9;
            }
            public PictureBoxSizeMode imageTopLogo_SizeMode()
            {
                return PictureBoxSizeMode.Zoom;
            }
            public string labelAboutTitle_Text()
            {
                return "MELRAVIA Milestone ACX";
            }
            /// <summary>
            /// Each call returns a new Font object, which then belongs to the caller.
            /// </summary>
            public Font labelAboutTitle_Font()
            {
                return new Font("Tahoma", 16F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            }
            public string labelAboutAddress_Text()
            {
                return Environment.NewLine + "© 2014 MELRAVIA Pure IP Access Control" + Environment.NewLine + "All rights reserved." + Environment.NewLine;
            }
            public Font labelAboutAddress_Font()
            {
                return new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            }
            public string linkLabelAboutSite_Text()
            {
                return "www.vendor.example";
            }
            public string linkLabelAboutSite_Url()
            {
                return "http://www.vendor.example/";
            }
            public int linkLabelAboutSite_LPad()
            {
                return 4;
            }
            public string linkLabelAboutEmail_Text()
            {
                return "sales@vendor.example";
            }
            public string linkLabelAboutEmail_Url()
            {
                return "mailto:sales@vendor.example";
            }
            /// <summary>
            /// Reads the version of the assembly that contains FormMain each time it is called.
            /// </summary>
            public string labelAboutVersion_Text()
            {
                return "Version " + typeof(FormMain).Assembly.GetName().Version;
            }
            public Font labelAboutVersion_Font()
            {
                return new Font("Tahoma", 9.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            }
            public int linkLabelAboutVersion_RightPad()
            {
                return 25;
            }
            /// <summary>
            /// Both extra logos are turned off for this brand.
            /// </summary>
            public bool displayLogo2()
            {
                return false;
            }
            public bool displayLogo3()
            {
                return false;
            }
        }
    }
}
