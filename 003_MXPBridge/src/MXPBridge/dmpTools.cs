using System;

using System.Net.Sockets;

using System.IO;

using System.Threading;




namespace MXPBridge
{
    class dmpTools
    {
        public struct Door {
            public int           idInt;
            public string        idStr;
            public string        doorName;
            public string        status;
            public string        statusName;
        }

        public struct dmpParameters
        {
            public string TXTBXLISTIPDSys;
            public int    TXTBXLISTPORTDSys;
            public string TXTBXLISTAcctDSys;
            public string TXTBXLISTIPBrdg;
            public string TXTBXLISTPORTBrdg;
            public string DMPCOMBOBX;
            public string PCLOG_BCDEFGHN;
            public string _ToRecipient;
            public string _ToListn;
            public string _FromRecipient;
            public string _FromListn;
            public int    INT_STARTRETRYSRVCTIMER;
        }
        
        private       int                 slp_300                       = 300;
        
        public  const int                 _DWR_DOORAY_BUILD_DMPCMD      = 2;
        public  const int                 _DWR_DOORAY_PROCESS_RESULTS   = 1;
        public  const int                 _DWR_DOORAY_READY             = 0;
        public  const int                 _DWR_DOORAY_DONT              =-1;

        private const string              _FILLDOORAY                   = "<FILLDOORAY>";
        public  const string              _disconnectCmd                = "!V0";

        public  const int                 MAXDOORS                      = 16;

        public  int                       _doWithReply                  = _DWR_DOORAY_DONT;

        private const string              _Q_LOCK_OFF                   = "O";
        private const string              _Q_UNLOCK_STEADY              = "S";
        private const string              _Q_MOMENT                     = "M";

        private const bool                returnNullIfNotTranslated     = true;

        private       string[]            _clientMessageAy;
        private       int                 _clientMessageNextIdx;

        public        Door                _nullDoor;
        public        Door       [] _doorArray;

        public        dmpTools()
        {
            _nullDoor.idInt = 0;

            _doorArray = new Door[MAXDOORS];
            clearDoorAy();

            _clientMessageAy = null;
            _clientMessageNextIdx = -1;

            if (MXSHARE.FOR_MXLIB.isSC2DMP()) { _doWithReply = _DWR_DOORAY_BUILD_DMPCMD; }
        }

        public bool isDoorValid(Door door)
        {
            return !door.Equals(_nullDoor) && door.idInt >= 1 && door.idInt <= MAXDOORS;
        }

        public void clearDoorAy()
        {
            for (int i = 0; i < dmpTools.MAXDOORS; i++)
            {
                _doorArray[i].idInt         = 0;
                _doorArray[i].idStr = "D" + (i + 101).ToString().Substring(1,2);
            }
        }
        
        public int fillDoorArray(string WQ_stausResult, ref Door[] doorArray)
        {
            int foundDoors = 0;

            string[] reports = WQ_stausResult.Split('*');

            if (reports.Length < 1) { return 0; }

            clearDoorAy();

            foreach (string report in reports)
            {

                for (int i = 0; i < MAXDOORS; i++)
                {
                    int foundIdAt = report.IndexOf(doorArray[i].idStr);

                    if (foundIdAt > -1)
                    {
                        int foundIdLen = doorArray[i].idStr.Length;

                        if (foundIdAt + foundIdLen >= report.Length) { break; }

                        doorArray[i].status = report.Substring(foundIdAt + foundIdLen, 1);

                        doorArray[i].statusName = doorStatusDesc(doorArray[i].status);

                        int statusLen = doorArray[i].status.Length;

                        if (foundIdAt + foundIdLen + statusLen >= report.Length) { break; }

                        doorArray[i].doorName = report.Substring(foundIdAt + foundIdLen + statusLen);

                        char RS = (char)30; //record seperator

                        int foundDoorNameAt = doorArray[i].doorName.IndexOf(RS);

                        if (foundDoorNameAt > -1) { doorArray[i].doorName = doorArray[i].doorName.Substring(0,foundDoorNameAt); }

                        doorArray[i].idInt = i + 1;

                        foundDoors++;

                        break;
                    }
                }
            }

            return foundDoors;
        }

        public Door lookUpDoorWithPreFilledAy(string doorName)
        {
            for (int i = 0; i < dmpTools.MAXDOORS; i++)
            {
                if (_doorArray[i].idInt > 0 && _doorArray[i].doorName.ToUpper().Equals(doorName.ToUpper()))
                {
                    return _doorArray[i];
                }
            }

            return _nullDoor;
        }

        public Door lookUpDoorByIdWithPreFilledAy(int doorId)
        {
            for (int i = 0; i < MAXDOORS; i++)
            {
                if (_doorArray[i].idInt == doorId)
                {
                    return _doorArray[i];
                }
            }

            return _nullDoor;
        }



        public string doorStatusDesc(string status)
        {
            switch (status)
            {
                case "O": return "Off";
                case "P": return "Pulse";
                case "S": return "Steady";
                case "T": return "Temporal";
                case "W": return "Wink";
                case "a": return "Panic Alarm";
                case "t": return "Panic Test";
            }

            return "unknown";
        }



        public string getDoorIdStr(string cmdTagStr, string wholeMessage)
        {
            string BadDoorIdStr = "Dxx";

            int wholeMsgAt = wholeMessage.IndexOf(cmdTagStr);

            if (wholeMsgAt > -1 && wholeMsgAt + cmdTagStr.Length + 3 <= wholeMessage.Length)
            {
                string  doorName = wholeMessage.Substring(wholeMsgAt + cmdTagStr.Length);

                if (doorName.Substring(0,1).Equals("<"))
                {
                    int endingRightAngleAt = doorName.IndexOf('>');

                    if (endingRightAngleAt >= 2)
                    {
                        doorName = doorName.Substring(1, endingRightAngleAt-1);

                        dmpTools.Door door = this.lookUpDoorWithPreFilledAy(doorName);

                        if (this.isDoorValid(door)) { return door.idStr; }
                    }
                }

            }

            return BadDoorIdStr;
        }

        public void clientMessageNewStart()
        {
            _clientMessageAy = null;
            _clientMessageNextIdx = -1;
        }

        public string clientMessageInit(string multiMsgs, char seperator, bool addDisconnectCmd)
        {
            if (!strIsEmpty(multiMsgs))
            {
                if (_doWithReply == dmpTools._DWR_DOORAY_BUILD_DMPCMD)
                {
                    int foundFillDoorAt = multiMsgs.IndexOf(seperator);
                    if (foundFillDoorAt > -1)
                    {
                        multiMsgs = multiMsgs.Substring(0, foundFillDoorAt + 1) + _FILLDOORAY + "|" + multiMsgs.Substring(foundFillDoorAt + 1);
                    }
                }

                if (addDisconnectCmd)
                {
                    if (multiMsgs.Substring(multiMsgs.Length - 1).Equals("|"))
                    {
                        multiMsgs = multiMsgs + _disconnectCmd;
                    }
                    else
                    {
                        multiMsgs = multiMsgs + seperator + _disconnectCmd;
                    }
                }

                _clientMessageAy = multiMsgs.Split(seperator);

                _clientMessageNextIdx = 1;

                return (_clientMessageAy[0]); // the first message, the _clientMessageNextIdx is adding to be able to identify "last message" job done.
            }

            _clientMessageNextIdx = -1;
            return null;
        }

        public bool clientMessageIsInQue()
        {
            return (_clientMessageAy != null && _clientMessageNextIdx < _clientMessageAy.Length && _clientMessageNextIdx > -1);
        }

        public string clientMessageNext()
        {
            if (clientMessageIsInQue())
            {
                return (_clientMessageAy[_clientMessageNextIdx++]);
            }

            _clientMessageNextIdx = -1;
            return null;
        }


        public static string buid1DmpCommand(string txtBxRecipientUser, string cmd)
        {
            return  "@" + txtBxRecipientUser.PadLeft(5)
                        + cmd + "        ";
        }


        public string translateSrvMsg(string serverMessage, string cmd2, string txtBxRecipientUser, ref string msgLogMessage, ref bool UserOrPassBlank, bool autoTryNextIfNotTranslated)
        {
            // ADDING internal commands not necessarily in DMP Command Manual (Why translate to D-M-P at all?) Newly-Designed for use with MXPSvr only (that's why "<" and ">".)
            //
            do
            {
                if (serverMessage.Contains("<LOGON><u><p>"))
                {
                    serverMessage = translateLogin(serverMessage, txtBxRecipientUser, ref msgLogMessage, ref UserOrPassBlank);
                    break;
                }
                else if (serverMessage.Contains("<UNLOCK>"))
                {
                    string doorIdStr = getDoorIdStr("<UNLOCK>", serverMessage);

                    string post2Cmd = "!Q" + doorIdStr + _Q_UNLOCK_STEADY;

                    serverMessage = "@" + txtBxRecipientUser.PadLeft(5) + post2Cmd + "        ";
                    msgLogMessage =   "@*****" + post2Cmd + "________";
                    break;
                }
                else if (serverMessage.Contains("<RESETNORMAL>"))
                {
                    string doorIdStr = getDoorIdStr("<RESETNORMAL>", serverMessage);

                    string post2Cmd = "!Q" + doorIdStr + _Q_LOCK_OFF;

                    serverMessage =  "@" + txtBxRecipientUser.PadLeft(5) + post2Cmd + "        ";
                    msgLogMessage =  "@*****" + post2Cmd + "________";
                    break;
                }
                else if (serverMessage.Contains(_FILLDOORAY))
                {
                    string command = "?WQD01"; // Ask for status of all Outputs

                    serverMessage = "@" + txtBxRecipientUser.PadLeft(5) + command + "        ";
                    msgLogMessage = "@*****" + command + " : Status of all outdoor outputs";

                    _doWithReply = dmpTools._DWR_DOORAY_PROCESS_RESULTS; // each sendnow to come back read, interpret then fill "Doors[]" einrichten.
                    break;
                }
                else if (serverMessage.Contains("<ADMIT>"))
                {
                    string doorIdStr = getDoorIdStr("<ADMIT>", serverMessage);

                    string post2Cmd = "!Q" + doorIdStr + _Q_MOMENT;

                    serverMessage = "@" + txtBxRecipientUser.PadLeft(5) + post2Cmd + "        ";
                    msgLogMessage = "@*****" + post2Cmd + "________";
                    break;
                }
                else if (serverMessage.Equals(_disconnectCmd))
                {
                    serverMessage = "@" + txtBxRecipientUser.PadLeft(5) + serverMessage + "        ";
                    msgLogMessage = serverMessage;
                    break;
                }
                else
                {
                    if (autoTryNextIfNotTranslated || MessageBoxCP.Show("Next? " + serverMessage + ": Not Translated.", "Not Translated", true) == System.Windows.Forms.DialogResult.OK)
                    {
                        serverMessage = cellIfSplit(0, cmd2, " : ");

                        if (serverMessage == null) { return null; }

                        if (serverMessage.ToUpper().Equals("NEXT")) { serverMessage = clientMessageNext(); }
                        else
                        {
                            serverMessage = "@" + txtBxRecipientUser.PadLeft(5) + serverMessage + "        ";
                            msgLogMessage = serverMessage;
                            break;
                        }
                    }
                    else { return null; }
                }
            }
            while (true);

            return serverMessage;
        }

        public string translateDMP2MILST(string serverMessage, ref string msgLogMessage)
        {
            // Convert to MILST V1 format
            int milstTimeBackOfs = -1000;
            string timezoneValue = "";
            
            string[] ms = serverMessage.Split('\\');

            foreach (string m in ms)
            {
                if (milstTimeBackOfs < 0 && m.Contains("&"))
                {
                    string foundAt = "";

                    string[] us = m.Split('&');

                    if (us.Length > 1) {

                        foundAt = "Zc";

                        int milstTimeBackAt = us[1].IndexOf(foundAt);

                        if (milstTimeBackAt >= 0)
                        {
                            timezoneValue = foundAt;

                            string mstlBackOfs = us[1].Substring(0, milstTimeBackAt).Trim();

                            if (int.TryParse(mstlBackOfs, out milstTimeBackOfs)) { break; }

                            milstTimeBackOfs = 0;
                            break;
                        }

                        foundAt = "Zj";

                        milstTimeBackAt = us[1].IndexOf(foundAt);

                        if (milstTimeBackAt >= 0)
                        {
                            timezoneValue = foundAt;

                            string mstlBackOfs = us[1].Substring(0, milstTimeBackAt).Trim();

                            if (int.TryParse(mstlBackOfs, out milstTimeBackOfs)) { break; }

                            milstTimeBackOfs = 0;
                            break;
                        }

                    }
                }
            }

            if (milstTimeBackOfs >= 0 && timezoneValue.Length > 0)
            {

                System.DateTime mxDateTime = DateTime.Now.AddMinutes(-1 * milstTimeBackOfs);

                string mystlTimeStr = "<" + mxDateTime.ToShortDateString() + "> <" + mxDateTime.ToString("HH:mm:ss") + "> ";

                string unlockLock = "<?> "; // get <UNLOCK> or <RESETNORMAL> 

                string doorIdPhrase = "<?> "; // get door id

                string eventcause = "<?> ";

                foreach (string mm in ms)
                {
                    if (unlockLock.Length <= 4 && mm.Length > 4 && mm.Substring(0, 2).Equals("t "))
                    {
                        switch (mm.Substring(mm.Length - 2))
                        {
                            case "ON": unlockLock = "<UNLOCK> "; break;
                            case "OF": unlockLock = "<RESETNORMAL> "; break;
                        }
                    }
                    else if (doorIdPhrase.Length <= 4 && mm.Length > 2 && mm.Substring(0, 2).Equals("vd"))
                    {
                        dmpTools.Door door = this.lookUpDoorByIdWithPreFilledAy(strToInt(mm.Substring(2), 0));

                        if (this.isDoorValid(door))
                        {
                            doorIdPhrase = "<" + door.doorName + "> ";
                        }
                    }
                }

                foreach (string mm in ms)
                {
                    if (unlockLock.Length <= 4 && mm.Length > 4 && mm.Substring(0, 2).Equals("t "))
                    {
                        switch (mm.Substring(mm.Length - 2))
                        {
                            case "DA": unlockLock = "<ADMIT> "; break;
                        }
                    }
                    else if (eventcause.Length <= 4 && mm.Length > 2 && mm.Substring(0, 2).Equals("u "))
                    {
                        if (mm.Contains("\""))
                        {
                            string[] doClockin = mm.Split('"');
                            if (doClockin.Length > 1) { eventcause = "<" + doClockin[1].Trim() + "> "; }
                        }
                    }
                }


                msgLogMessage = mystlTimeStr + unlockLock + doorIdPhrase + ("<> ") + eventcause +
                                "<> <><><><><><><><><>|";

                return msgLogMessage;

            }

            return serverMessage;
        }

        public static string getLoginCommand(string dmpAccountNum)
        {
            string loginRqst = "<LOGON><u><p>";

            string msgLogMessage = "";

            bool UserOrPassBlank = true;

            return dmpTools.translateLogin(loginRqst, dmpAccountNum, ref msgLogMessage, ref UserOrPassBlank);
        }



        public static string translateLogin(string serverMessage, string dmpAccountNum, ref string msgLogMessage, ref bool UserOrPassBlank)
        {

            if (serverMessage.Contains("<LOGON><u><p>"))
            {
                if (dmpAccountNum.Trim().Length < 1) {
                    msgLogMessage = serverMessage.Replace("<u>", "<DMP_User_Blank>");
                    UserOrPassBlank = true;
                }
                else { msgLogMessage = "@*****!V2________"; }

                serverMessage    =      serverMessage.Replace("<LOGON><u><p>", "@" + dmpAccountNum.PadRight(5));

                serverMessage    =       "@" + dmpAccountNum.PadLeft(5) + "!V2        ";
            }

            return serverMessage;
        }

        public bool initPCLogAndDoorList(XRelay xrelay, ref int numDoorsFound, dmpParameters dmp)
        {
            bool pcLogOk = false;

            NetworkStream stream2 = null;
            StreamReader listenReader2 = null;
            StreamWriter listenWriter2 = null;

            try
            {
                Socket socket = scToDmp.ConnectSocket(dmp.TXTBXLISTIPDSys, dmp.TXTBXLISTPORTDSys);

                xrelay.UpdateStatus(1, "Requesting Panel to send Door Reports Real-Time." + Environment.NewLine);

                xrelay.UpdateStatus(iniTags.MSGBOX_NTWKLOG, "To IP and Port: " + dmp.TXTBXLISTIPDSys + ":" + dmp.TXTBXLISTPORTDSys + Environment.NewLine);

                stream2 = new NetworkStream(socket);

                listenReader2 = new StreamReader(stream2, EncodingUtil._reader_streamEncoding);

                listenWriter2 = new StreamWriter(stream2, EncodingUtil._writer_streamEncoding);

                pcLogOk = initPCLogAndDoorList(dmp, stream2, listenReader2, true, ref _doorArray, listenWriter2, xrelay, ref numDoorsFound);

                Program._dmpToMXPBrigeNeedsStarted = pcLogOk;

                Program._doRqstIfRightModeCompleted = true;
            }
            catch (Exception )
            { }
            finally
            {
                if (listenReader2 != null)
                {
                    listenReader2.Close();
                    listenReader2.Dispose();
                    listenReader2 = null;
                }

                if (listenWriter2 != null)
                {
                    listenWriter2.Close();
                    listenWriter2.Dispose();
                    listenWriter2 = null;
                }

                if (stream2 != null)
                {
                    stream2.Close();
                    stream2.Dispose();
                    stream2 = null;
                }
            }

            return pcLogOk;
        }

        public bool initPCLogAndDoorList(dmpParameters dmp, NetworkStream stream2, StreamReader listenReader2, bool doInitPCL, ref Door[] doorArray, StreamWriter listenWriter2, XRelay xrelay, ref int numDoorsFound)
        {
            bool DoReadDoorNames = doorArray != null;

            string Option0_KeepHistory    = "Y";
            string Option1_ShortCmd       = "N";
            string Option2_used2beArm     = "N";
            string Option3_Retenion30     = "Y";
            string Option4_SilentCmd      = "N";
            string Option5_CheckReceived  = "N";
            string Option6_Reporting      = "O";
            string Option7_IndividAudits  = "Y";

            string pcLog_BCDEFGHN         = dmp.PCLOG_BCDEFGHN;

            if (pcLog_BCDEFGHN != null && pcLog_BCDEFGHN.Length == 8)
            {
                Option0_KeepHistory       = pcLog_BCDEFGHN.Substring(0, 1);
                Option1_ShortCmd          = pcLog_BCDEFGHN.Substring(1, 1);
                Option3_Retenion30        = pcLog_BCDEFGHN.Substring(3, 1);
                Option7_IndividAudits     = pcLog_BCDEFGHN.Substring(7, 1);
            }
            else
            {
                xrelay.UpdateStatus(iniTags.MSGBOX_ERROR, "INTERNAL-ERR: Invalid PC Log Flags." + Environment.NewLine);
            }

            string pclogOptions = Option0_KeepHistory + Option1_ShortCmd + Option2_used2beArm + Option3_Retenion30 +
                                    Option4_SilentCmd + Option5_CheckReceived + Option6_Reporting;

            bool             pclogOk                  = false;

            numDoorsFound = 0;

            try
            {
                int i               = 1; // start with number 1

                int posPclogCmd     = 0;

                int posGetDoorCmd   = 0;

                if (listenReader2 != null && listenWriter2 != null)
                {
                    if (doInitPCL) { posPclogCmd   = i++; }
                    if (DoReadDoorNames) { posGetDoorCmd = i++; }

                    int lastDisconnectCmd = i; i++;

                    if (i < 3) { return false; } // we will always have (1) login, (1) disconnect at least

                    string[] sendStrs = new string[i];
                    
                    sendStrs[0] = dmpTools.getLoginCommand(dmp.TXTBXLISTAcctDSys);

                    string setupPCLog    = cellIfSplit(0, dmp.DMPCOMBOBX, " : ");

                    if (setupPCLog.Trim().Length < 1)
                    {
                        string ip          = dmp.TXTBXLISTIPBrdg;
                               ip          = ip.Trim().PadRight(15);
                        
                        string port        = dmp.TXTBXLISTPORTBrdg;
                               port        = port.Trim().PadLeft(5);

                               setupPCLog      = "=Zh" +
                                                "                                " +
                                                 pclogOptions + ip + port + Option7_IndividAudits;
                    }

                    if (doInitPCL)          sendStrs[posPclogCmd]     = buid1DmpCommand(dmp.TXTBXLISTAcctDSys, setupPCLog);

                    string getDoorRqstCmd = "?WQD01";

                    if (DoReadDoorNames)        sendStrs[posGetDoorCmd]   = buid1DmpCommand(dmp.TXTBXLISTAcctDSys, getDoorRqstCmd);

                    sendStrs[lastDisconnectCmd] = buid1DmpCommand(dmp.TXTBXLISTAcctDSys, _disconnectCmd);

                    Thread.Sleep(slp_300);

                    char[] buffer = new char[500];

                    string        to2SendRecipient = iniFileMX._appMode == 0 ? dmp._ToRecipient   : dmp._ToListn;
                    string        fm2RecvRecipient = iniFileMX._appMode == 0 ? dmp._FromRecipient : dmp._FromListn;

                    for (int loop = 0; loop <= lastDisconnectCmd; loop++)
                    {
                        int dbgLevelFlag = (DoReadDoorNames && loop == posGetDoorCmd) || (doInitPCL && loop == posPclogCmd) ? iniTags.MSGBOX_ERROR : iniTags.MSGBOX_NTWKLOG;

                        xrelay.UpdateStatus(dbgLevelFlag, "(" + loop.ToString() + ")" + to2SendRecipient + ":" + sendStrs[loop] + Environment.NewLine);

                        listenWriter2.WriteLine(sendStrs[loop]);
                        xrelay.UpdateStatus(iniTags.MSGBOX_READWRIT, "....Loop#(" + loop.ToString() + "):sent." + Environment.NewLine);

                        listenWriter2.Flush();
                        xrelay.UpdateStatus(iniTags.MSGBOX_READWRIT, "....Loop#(" + loop.ToString() + "):flushed." + Environment.NewLine);

                        Thread.Sleep(slp_300);

                        xrelay.UpdateStatus(iniTags.MSGBOX_READWRIT, "....Loop#(" + loop.ToString() + "):ReadLine.start" + Environment.NewLine);

                        for (int kk = 0; kk < 80; kk++) { if (stream2.DataAvailable) break; Thread.Sleep(10); }

                        int len = listenReader2.Read(buffer, 0, 500);
                        string readStr = new string(buffer, 0, len).Replace('\0',' ');

                        xrelay.UpdateStatus(iniTags.MSGBOX_READWRIT, "....Loop#(" + loop.ToString() + "):[READ]:"+ readStr + Environment.NewLine);

                        if (loop >= 0)
                        {
                            xrelay.UpdateStatus(dbgLevelFlag, fm2RecvRecipient + ": " + readStr + Environment.NewLine);

                            if (doInitPCL && loop == posPclogCmd) { pclogOk = readStr.Contains("*Zh"); }

                            else if (DoReadDoorNames && loop == posGetDoorCmd) { numDoorsFound = fillDoorArray(readStr, ref doorArray); }
                        }

                        Thread.Sleep(slp_300);
                    }
                }
            }
            catch (Exception )
            { }
            finally
            {
                xrelay.thread_getInt(dmp.INT_STARTRETRYSRVCTIMER);
            }

            return pclogOk;
        }

        public static string cellIfSplit(int param2Return0base, string str2Split, string splitAt)
        {
            string[] parms = str2Split.Split(splitAt.ToCharArray());

            if (parms.Length > param2Return0base) { return parms[param2Return0base]; }


            return "";
        }

        public static int strToInt(string numStr, int defaultInt)
        {
            int result;

            if (int.TryParse(numStr, out result)) { return result; }

            return defaultInt;
        }


    public static byte[] strToByteAy(string s)
    {
        char[] charAy = s.ToCharArray();

        byte[] bAy = new byte[charAy.Length];

        for (int i = 0; i < charAy.Length; i++) {

            bAy[i] = Convert.ToByte(charAy[i]);
        }

        return bAy;
    }

        public bool strIsEmpty (string s)
        {
            if (s == null || s.Trim().Length <= 0 || strToByteAy(s)[0] == 0) { return true; }

            return false;
        }

    }
}
