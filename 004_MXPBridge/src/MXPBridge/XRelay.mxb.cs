/*
 * Runs the relay's background work for FormMain. The constructor stores the form, an
 * ISynchronizeInvoke and one callback per delegate type. thread_getInt and thread_SendToEventSrvr
 * use _synch.Invoke, so those callbacks run on the synchronizing object's thread, while status
 * output and server or form state go through static FormMain methods. StartProcess starts IPv6Main
 * on a background thread. While the form is live, that thread starts a localSrvrTCP once, the
 * first time the server is reported live.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

using VideoOS.Platform.Data;
using VideoOS.Platform.UI;
using VideoOS.Platform;

namespace MXPBridge
{
    public class XRelay
    {
        /// <summary>
        /// Callback signatures for the methods passed to the constructor. The object[] built in
        /// thread_SendToEventSrvr must follow the parameter order of the two send delegates.
        /// </summary>
        public delegate string ProcessSendEventMip(string itemName, string eventType, string message, string eventName, DateTime timestamp);

        public delegate bool ProcessDoForm(string dummy);

        public delegate int ProcessGetInt(int intID);

        public delegate string ProcessGetStr(int intID);

        public delegate bool ProcessIsSrvrOn(string dummy);

        public delegate void ProcessSetServerStatus(bool setServerStatus);

        public delegate void ProcessStatus(int dbug, string msg);

        public delegate string ProcessZkLoginUP(string dummy);

        public delegate bool ProcessZkPaused(string dummy);

        public delegate string ProcessZkRqst(string dummy);

        public delegate string ProcessSendAlarmMip(string itemName, string eventType, string message, string eventName, DateTime timestamp);

        /// <summary>
        /// Sleep lengths in milliseconds used by IPv6Main.
        /// </summary>
        private const Int32 slp_200 = 200;
        private const Int32 slp_900 = 900;

        public static string _localPort = null;
        public static string _remoteHost = null;
        public static string _remotePort = null;
        /// <summary>
        /// Static, so once any XRelay instance starts localSrvTCP, no instance in the process
        /// starts another.
        /// </summary>
        public static bool _IPv6MainStarted_ParserFunc = false;
        /// <summary>
        /// Breadcrumb updated while thread_SendToEventSrvr runs; its last value goes into that
        /// method's exception message.
        /// </summary>
        public static string _lineTag01 = "S2M001";
        public bool _UpdateStatSplitShowSplitCharDefault = true;
        /// <summary>
        /// When true, UpdateStatSplit re-appends the split character to each piece it prints.
        /// </summary>
        public bool _UpdateStatSplitShowSplitChar = true;

        FormMain _form1;

        ProcessStatus _doOutput;
        ProcessIsSrvrOn _isSrvrOn;
        ProcessSetServerStatus _setServerStatus;
        ProcessDoForm _doForm;
        ProcessZkRqst _zkRqst;
        ProcessZkPaused _zkPaused;
        ProcessZkLoginUP _zkLoginUP;
        ProcessGetInt _getInt;
        ProcessSendEventMip _sendEventMip;
        ProcessSendAlarmMip _sendAlarmMip;
        ProcessGetStr _getStr;

        Thread _thread;
        ISynchronizeInvoke _synch;
        public localSrvrTCP localSrvTCP;

        public XRelay(FormMain form1, ISynchronizeInvoke syn, ProcessStatus notify, ProcessIsSrvrOn isSrvrOn, ProcessSetServerStatus setServerStatus, ProcessDoForm doform, ProcessZkRqst zkRqst, ProcessZkPaused zkPaused, ProcessZkLoginUP zkLoginUP, ProcessGetInt getInt, ProcessSendEventMip sendEventMip, ProcessSendAlarmMip sendAlarmMip, ProcessGetStr getStr)
        {
            _form1 = form1;
            _synch = syn;

            _doOutput = notify;
            _isSrvrOn = isSrvrOn;
            _setServerStatus = setServerStatus;
            _doForm = doform;

            _zkRqst = zkRqst;
            _zkPaused = zkPaused;
            _zkLoginUP = zkLoginUP;
            _getInt = getInt;

            _sendEventMip = sendEventMip;
            _sendAlarmMip = sendAlarmMip;
            _getStr = getStr;
        }
   
        /// <summary>Initializes a new instance of the <see cref="XRelay"/> class.</summary>
        public XRelay()
        {
            // This constructor leaves _synch and every callback null. With it, thread_getInt
            // returns 0 and thread_SendToEventSrvr returns its exception text.
            _form1 = null;

            _doOutput = null;
            _isSrvrOn = null;
            _setServerStatus = null;
            _doForm = null;

            _zkRqst = null;
            _zkPaused = null;
            _zkLoginUP = null;
            _getInt = null;

            _sendEventMip = null;
            _sendAlarmMip = null;
            _getStr = null;
        }

        public void StartProcess()
        {
            _thread = new Thread(IPv6Main);
            // A background thread does not keep the process alive after the foreground threads
            // end.
            _thread.IsBackground = true;
            _thread.Name = "MELRAVIA_IM-ACX";
            _thread.Start();
        }

        public void UpdateStatLine(int dbug, string msg) 
        {
            UpdateStatus(dbug, msg + System.Environment.NewLine);
        }

        public void UpdateStatus(int dbug, string msg) 
        {
            FormMain.formMain_UpdateStatus(dbug,msg);
        }

        /// <summary>Update status string with split string.</summary>
        /// <param name="label">The label.</param>
        /// <param name="outStr">The out string.</param>
        /// <param name="splitChar">The split character.</param>
        /// <returns>number of splits that occurred.</returns>
        public int UpdateStatSplit(int outputLevel, string label, string outStr, char splitChar) 
        {
            // Example with splitChar ';': "a;b;" splits into "a", "b" and "", which is more than
            // two pieces. That prints a start banner, "a;", "b;" (the empty last piece is skipped)
            // and an end banner, and returns 3. "a;b" gives only two pieces and a single "label:
            // a;b" line.
            string[] outStrSplit = outStr.Split(splitChar);
            if (outStrSplit.Length > 2)
            {
                UpdateStatLine(outputLevel, "[start] ********** "+label + " ...");
                for (int i = 0; i < outStrSplit.Length; i++)
                {
                    string dummy = outStrSplit[i];
                    if (i < outStrSplit.Length - 1 || dummy.Length > 0)
                    {
                        UpdateStatLine(outputLevel, dummy + (_UpdateStatSplitShowSplitChar ? splitChar.ToString():""));
                    }
                }
                UpdateStatLine(outputLevel, "... [end] ********** "+label);
            }
            else
            {
                UpdateStatLine(outputLevel, label + ": " + outStr);
            }
            return outStrSplit.Length;
        }

        public bool serverIsLive() 
        {
            // Once Program._ApplicationClosing is set, this returns false without asking the form.
            return Program._ApplicationClosing ? false : FormMain.formMain_serverIsLive();
        }

        public void setServerStatus(bool isOn) 
        {
            FormMain.formMain_setServerStatus(isOn);
        }

        public bool formIsLive() 
        {
            // Returning false during application close is what ends the IPv6Main loop.
            return Program._ApplicationClosing ? false : FormMain.formMain_formIsLive();
        }

        public int thread_getInt(int intID)
        {
            try
            {
                object[] args = { intID };
                // Runs _getInt on the synchronizing thread and blocks until it returns. Any
                // failure, including a null _synch, yields 0.
                return (Int32)_synch.Invoke(_getInt, args);
            }
            catch (Exception) 
            {
                return 0;
            }
        }

        /// <summary> thread_getStr(itemID) - extract and return a string using itemID to determine which string.
        /// </summary>
        /// <param name="strID">The item identifier.</param>
        public string thread_getStr(int strID)
        {
                // Unlike thread_getInt, this reads the string directly on the calling thread, not
                // through _synch.
                return FormMain.formMain_getStr(strID);
        }

        public string thread_SendToEventSrvr(int eventOrAlarm, string keywordWithTrailingNumber, string eventType, string message, string eventName, DateTime timestamp) 
        {
            string returnValue;

            try
            {
                object[] args = { keywordWithTrailingNumber, eventType, message, eventName, timestamp };

                _lineTag01 = ((keywordWithTrailingNumber != null) ? "S2M002" : "S2M002null");
                _lineTag01 = ((eventType != null) ? "S2M003" : "S2M003null");
                _lineTag01 = ((message != null) ? "S2M004" : "S2M004null");
                _lineTag01 = ((eventName != null) ? "S2M005" : "S2M005null");

                UpdateStatLine(FormMain._db, "radioButtonGenAlarm_Checked == " + FormMain.radioButtonGenAlarm_Checked.ToString());

                // eventOrAlarm 1 sends an event; any other value sends an alarm.
                if (eventOrAlarm == 1)
                {
                    if (keywordWithTrailingNumber != null && eventType != null && message != null && eventName != null)
                    {
                        _lineTag01 = ((_sendEventMip != null) ? "S2M006notNull" : "S2M007null");
                    }
                    if (_synch == null)
                    {
                        _lineTag01 = "_synchIsNull1";
                    }
                    // Invoke blocks the relay thread until the form-side delegate returns its
                    // string.
                    returnValue = (string)_synch.Invoke(_sendEventMip, args);
                }
                else
                {
                    if (keywordWithTrailingNumber != null && eventType != null && message != null && eventName != null)
                    {
                        _lineTag01 = ((_sendAlarmMip != null) ? "S2M008notNull" : "S2M009null");
                    }
                    if (_synch == null)
                    {
                        _lineTag01 = "_synchIsNull2";
                    }
                    returnValue = (string)_synch.Invoke(_sendAlarmMip, args);
                }
            }
            catch (Exception Ex10)
            {
                // Any exception becomes the return value, so callers get either the delegate's
                // reply or this text, and nothing is thrown.
                returnValue = "thread_SendToEventSrvr(" + _lineTag01 + ", Exception): " + Ex10.Message;
            }

            return returnValue;
        }

        #region Accept threead

        /// <summary>Ipv6 main.</summary>
        public void IPv6Main()
        {
            DateTime ridleyScottSaysGIVEMeTime = DateTime.Now;
            // The value from iniFileMX.sleepTillSystemReady is only logged. A further 900 ms sleep
            // follows before any server work.
            int sysReadValue = iniFileMX.sleepTillSystemReady(25);
            Thread.Sleep(XRelay.slp_900);
            UpdateStatLine(1, "IPv6Main:  milliseconds(" + DateTime.Now.Subtract(ridleyScottSaysGIVEMeTime).TotalMilliseconds.ToString() + ") sysReadValue(" + sysReadValue.ToString() + ")");

            Program.EventLog_WriteEntry(FormMain._db, "IPv6Main()", "formIsLive(" + formIsLive().ToString() + ") serverIsLive()(" + serverIsLive().ToString() + ")");
            // Every pass sleeps 200 ms except the one that starts localSrvTCP. The server status
            // is forced off whenever the server is not live.
            while (formIsLive()) 
            {
                if (serverIsLive())
                {
                    // localSrvTCP is started only on the first live pass. After its IPv6Main
                    // returns, the status is set false, and later passes only sleep.
                    if (!_IPv6MainStarted_ParserFunc)
                    {
                        _IPv6MainStarted_ParserFunc = true;
                        localSrvTCP = new localSrvrTCP(_form1, this);

                        // This check only chooses which start message is shown; the same
                        // localSrvrTCP is started either way.
                        if (MXSHARE.FOR_MXLIB.isACM(10001))
                        {
                            UpdateStatus(1, "Starting ACM server" + System.Environment.NewLine);
                        }
                        else
                        {
                            UpdateStatus(1, "Starting non-ZK mode" + System.Environment.NewLine);
                        }
                        setServerStatus(true);
                        // Uses the port and IPv6 address held in iniFileMX.
                        localSrvTCP.IPv6Main(iniFileMX._localPort, iniFileMX._localIPv6);
                    }
                    else
                    {
                        Thread.Sleep(XRelay.slp_200);
                    }
                    setServerStatus(false);
                }
                else // (!serverIsLive())
                {
                    setServerStatus(false);
                    Thread.Sleep(XRelay.slp_200);
                }
            }
        }

        /// <summary>Displays the usage.</summary>
        private void DisplayUsage()
        {
            // Writes the usage line at output level 0.
            UpdateStatus(0, "IPv6Relay server_name" + System.Environment.NewLine);
        }
        #endregion
    }
}
