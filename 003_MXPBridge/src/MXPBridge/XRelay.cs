/*
 * Runs the relay's worker loop on a background thread and lets that thread reach the Windows form
 * through delegates passed in at construction. Each delegate is run through
 * ISynchronizeInvoke.Invoke, and every wrapper catches exceptions and returns a fixed fallback
 * value. IPv6Main waits for the system to be ready, then loops while the form reports itself live.
 * While the server switch is on, it starts ZK mode, or starts a TCP listener once on the port
 * typed in the form; while the switch is off, it reports the server as off and sleeps. Status text
 * from the thread goes through UpdateStatus, which drops output once the form is no longer live.
 */
using System;
using System.Runtime.Serialization.Json;
using VideoOS.Platform;
using VideoOS.Platform.ConfigurationItems;
using System.Threading;

using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.ComponentModel;
using VideoOS.Platform.SDK.Platform;

namespace MXPBridge
{
    public class XRelay
    {
        /// <summary>
        /// Most `dummy` parameters receive an empty string from the wrappers below;
        /// ProcessZkLoginUP's receives the user-or-password selector instead.
        /// </summary>
        public delegate void ProcessStatus(int dbug, string msg);

        public delegate bool ProcessIsSrvrOn(string dummy);

        public delegate void ProcessSetServerStatus(bool setServerStatus);

        public delegate bool ProcessDoForm(string dummy);

        public delegate string ProcessZkRqst(string dummy);

        public delegate bool ProcessZkPaused(string dummy);

        public delegate string ProcessZkLoginUP(string dummy);

        public delegate int ProcessGetInt(int intID);

        public delegate string ProcessGetStr(int intID);

        /// <summary>
        /// Events and alarms share one signature; thread_SendToEventSrvr chooses between them with
        /// its eventOrAlarm argument.
        /// </summary>
        public delegate string ProcessSendEventMip(string itemName, string eventType, string message, string eventName, DateTime timestamp);
        
        public delegate string ProcessSendAlarmMip(string itemName, string eventType, string message, string eventName, DateTime timestamp);

        /// <summary>
        /// Log levels as the log level combo numbers them: Always shows at every setting,
        /// Normal at "2 : Normal Amount".
        /// </summary>
        public enum XLogLevel { Always = 0, Normal = 2 };

        /// <summary>
        /// Sleep intervals in milliseconds used by IPv6Main.
        /// </summary>
        private const int slp_200 = 200;
        private const int slp_900 = 900;

        static public string _localPort = null;

        static public string _remoteHost = null;
        static public string _remotePort = null;

        /// <summary>
        /// Read directly for the listener port text, the IPv6 checkbox and the alarm radio button.
        /// </summary>
        private FormMain _form1 = null;

        private ProcessStatus _doOutput = null;
        private ProcessIsSrvrOn _isSrvrOn = null;
        private ProcessSetServerStatus _setServerStatus = null;
        private ProcessDoForm _doForm = null;
        private ProcessZkRqst _zkRqst = null;
        private ProcessZkPaused _zkPaused = null;
        private ProcessZkLoginUP _zkLoginUP = null;
        private ProcessGetInt _getInt = null;
        private ProcessSendEventMip _sendEventMip = null;
        private ProcessSendAlarmMip _sendAlarmMip = null;
        private ProcessGetStr _getStr = null;

        private Thread _thread = null;
        /// <summary>
        /// Every delegate call goes through this. With the parameterless constructor it stays null,
        /// so each wrapper lands in its catch and returns its fallback, and UpdateStatus prints
        /// nothing.
        /// </summary>
        private ISynchronizeInvoke _synch = null;

        public bool _UpdateStatSplitShowSplitCharDefault = true;
        /// <summary>
        /// When true, UpdateStatSplit appends the split character to every piece it prints.
        /// </summary>
        public bool _UpdateStatSplitShowSplitChar = true;

        public localSrvrTCP localSrvTCP = null;
        private localSrvrZK localSrvZK = null;

        public static bool _IPv6MainStarted_ParserFunc = false;

        /// <summary>
        /// Static breadcrumb that thread_SendToEventSrvr updates before each step, so its exception
        /// message can name the last step reached.
        /// </summary>
        public static string _lineTag01 = "S2M001";

        public XRelay(FormMain form1, ISynchronizeInvoke syn, ProcessStatus notify, ProcessIsSrvrOn isSrvrOn, ProcessSetServerStatus setServerStatus, 
            ProcessDoForm doform, ProcessZkRqst zkRqst, ProcessZkPaused zkPaused, ProcessZkLoginUP zkLoginUP, ProcessGetInt getInt, ProcessSendEventMip sendEventMip, ProcessSendAlarmMip sendAlarmMip, ProcessGetStr getStr)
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

        public XRelay()
        {
            _form1 = null;
            _synch = null;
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
            // A background thread does not keep the process running once the foreground threads
            // end.
            _thread = new Thread(new ThreadStart(IPv6Main));
            _thread.IsBackground = true;
            _thread.Name = "MELRAVIA_IM-ACX";

            _thread.Start();
        }

        public void UpdateStatLine(ulong dbug, string msg)
        {
            // The ulong overloads only cast to int and forward.
            UpdateStatLine((int)dbug, msg);
        }

        public void UpdateStatus(ulong dbug, string msg)
        {
            UpdateStatus((int)dbug, msg);
        }

        public void UpdateStatLine(int dbug, string msg)
        {
            UpdateStatus(dbug, msg + Environment.NewLine);
        }

        public void UpdateStatus(int dbug, string msg)
        {
            try
            {
                // Output is sent only while the form is live. Any exception is swallowed, so a
                // failed status update cannot stop the worker thread.
                if (formIsLive())
                {
                    Object[] args = new Object[2];
                    args[0] = dbug;
                    args[1] = msg;
                    _synch.Invoke(_doOutput, args);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Example with splitChar ';': "a;b;" splits into ["a","b",""], three pieces, so a start
        /// banner, "a;", "b;" and an end banner are printed, and the method returns 3. "a;b" gives
        /// two pieces and prints the single line "label: a;b".
        /// </summary>
        public int UpdateStatSplit(int outputLevel, string label, string outStr, char splitChar)
        {
            int idx = 0;
            string[] wordAry = outStr.Split(splitChar);
            if (wordAry.Length > 2)
            {
                UpdateStatLine(outputLevel, "[start] ********** " + label + " ...");

                foreach (string word in wordAry)
                {
                    // Only a trailing empty piece is skipped; an empty piece in the middle still
                    // prints, as the bare split character.
                    if (idx < (wordAry.Length - 1) || word.Length > 0)
                    {
                        UpdateStatLine(outputLevel, word + (_UpdateStatSplitShowSplitChar ? splitChar.ToString() : ""));
                    }
                    idx++;
                }
                UpdateStatLine(outputLevel, "... [end] ********** " + label);
            }
            else
            {
                UpdateStatLine(outputLevel, label + ": " + outStr);
            }

            return wordAry.Length;
        }

        public bool serverIsLive()
        {
            if (Program._ApplicationClosing)
            {
                return false;
            }

            try
            {
                Object[] args = new Object[1];
                args[0] = "";
                // The closing flag is tested again alongside the form's answer.
                return (Program._ApplicationClosing == false && (bool)_synch.Invoke(_isSrvrOn, args));
            }
            catch (Exception)
            {
               return false;
            }
        }

        public void setServerStatus(bool isOn)
        {
            try
            {
                Object[] args = new Object[1];
                args[0] = isOn;
                _synch.Invoke(_setServerStatus, args);
            }
            catch (Exception)
            {
                UpdateStatus(1, "Error(lineCode:"+MXSHARE.FOR_MXLIB._ernum+"): System failed to setServerStatus to " + (isOn ? "ON" : "OFF") + Environment.NewLine);
            }
        }

        public bool formIsLive()
        {
            if (Program._ApplicationClosing)
            {
                return false;
            }

            try
            {
                Object[] args = new Object[1];
                args[0] = "";
                // This result is the loop condition of IPv6Main and the gate for all status
                // output.
                return (bool)_synch.Invoke(_doForm, args);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string ZK_request()
        {
            try
            {
                Object[] args = new Object[1];
                args[0] = "";
                return (string)_synch.Invoke(_zkRqst, args);
            }
            catch (Exception)
            {
                // When the form call fails, a fixed default request string is returned in place of
                // the form's request.
                return "/iaccess/ProcessAccData/?type=all&logid=-1&step=100";
            }
        }

        public bool zkServerIsPaused()
        {
            try
            {
                Object[] args = new Object[1];
                args[0] = "";
                return (bool)_synch.Invoke(_zkPaused, args);
            }
            catch (Exception)
            {
                // A failed call counts as not paused.
                return false;
            }
        }

        public string zkLoginUserPass(string UorP)
        {
            try
            {
                Object[] args = new Object[1];
                args[0] = UorP;
                return (string)_synch.Invoke(_zkLoginUP, args);
            }
            catch (Exception)
            {
                // The literal "Error" stands in for the user or password when the form call fails.
                return "Error";
            }
        }

        public int thread_getInt(int intID)
        {
            try
            {
                Object[] args = new Object[1];
                args[0] = intID;
                return (int)_synch.Invoke(_getInt, args);
            }
            catch (Exception)
            {
                // Returns 0 on failure.
                return 0;
            }
        }

        public string thread_getStr(int strID)
        {
            try
            {
                Object[] args = new Object[1];
                args[0] = strID;
                return (string)_synch.Invoke(_getStr, args);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string thread_SendToEventSrvr(int eventOrAlarm, string keywordWithTrailingNumber, 
            string eventType, string message, string eventName, DateTime timestamp)
        {
            string ret;
            try
            {
                Object[] args = new Object[5];
                // Each tag records which argument was being set and whether it was null. Later
                // assignments overwrite earlier ones, so the tag reached before an exception shows
                // how far the method got.
                _lineTag01 = (keywordWithTrailingNumber != null) ? "S2M002" : "S2M002null";
                args[0] = keywordWithTrailingNumber;
                _lineTag01 = (eventType != null) ? "S2M003" : "S2M003null";
                args[1] = eventType;
                _lineTag01 = (message != null) ? "S2M004" : "S2M004null";
                args[2] = message;
                _lineTag01 = (eventName != null) ? "S2M005" : "S2M005null";
                args[3] = eventName;
                args[4] = timestamp;

                // Only logs the radio button; the event-or-alarm choice comes from eventOrAlarm.
                UpdateStatLine(FormMain._db, "radioButtonGenAlarm_Checked == " + _form1.radioButtonGenAlarm_Checked.ToString());

                // A value of 1 sends an event; any other value sends an alarm.
                if (eventOrAlarm == 1)
                {
                    if (keywordWithTrailingNumber != null && eventType != null && message != null && eventName != null)
                    {
                        // The delegate-null tag is set only when all four strings are non-null;
                        // otherwise the argument-step tag remains.
                        _lineTag01 = (_sendEventMip != null) ? "S2M006notNull" : "S2M007null";
                    }
                    // If _synch is null, the tag names that case, since the Invoke below will
                    // throw.
                    _lineTag01 = (_synch != null) ? _lineTag01 : "_synchIsNull1";
                    ret = (string)_synch.Invoke(_sendEventMip, args);
                }
                else
                {
                    if (keywordWithTrailingNumber != null && eventType != null && message != null && eventName != null)
                    {
                        _lineTag01 = (_sendAlarmMip != null) ? "S2M008notNull" : "S2M009null";
                    }
                    _lineTag01 = (_synch != null) ? _lineTag01 : "_synchIsNull2";
                    ret = (string)_synch.Invoke(_sendAlarmMip, args);
                }
                return ret;
            }
            catch (Exception e)
            {
                // Failures come back as text rather than as an exception.
                ret = "thread_SendToEventSrvr(" + _lineTag01 + ", Exception): " + e.Message;
                return ret;
            }
        }

        public void IPv6Main()
        {
            DateTime d1 = DateTime.Now;
            // The elapsed time covers sleepTillSystemReady plus the fixed 900 ms pause and is
            // printed together with the returned value.
            int sysReadValue = iniFileMX.sleepTillSystemReady(25);
            Thread.Sleep(slp_900);


            DateTime d2 = DateTime.Now;
            TimeSpan ts = d2.Subtract(d1);

            UpdateStatLine(1, "IPv6Main:  milliseconds(" 
                + ts.TotalMilliseconds.ToString() 
                + ") sysReadValue("
                + sysReadValue.ToString()
                + ")");

            Program.EventLog_WriteEntry(FormMain._db, "IPv6Main()", 
                "formIsLive(" + formIsLive().ToString() + ") serverIsLive()(" + serverIsLive().ToString() + ")");

            // The loop ends once the form stops reporting live, including while the application is
            // closing.
            while (formIsLive())
            {
                if (serverIsLive())
                {

                    // ZK mode takes precedence. Each time ZkMain returns, status is set off and,
                    // while the server stays on, a new localSrvrZK is started on the next pass.
                    if (iniFileMX._zkOn)
                    {
                        localSrvZK = new localSrvrZK(this);

                        UpdateStatus(1, "Starting ZK mode" + Environment.NewLine);
                        setServerStatus(true);

                        /* ZK passive mode */
                        localSrvZK.ZkMain(iniFileMX._zkAddr);
                    }
                    else if (!_IPv6MainStarted_ParserFunc)
                    {
                        // The static flag makes sure the TCP listener is started only once per
                        // Start; it is cleared when the listener stops. Until then later passes
                        // through the loop only sleep for 200 ms.
                        _IPv6MainStarted_ParserFunc = true;
                        localSrvTCP = new localSrvrTCP(_form1, this);

                        UpdateStatus(4, "Starting non-ZK mode" + Environment.NewLine);
                        setServerStatus(true);

                        /* non-ZK passive mode */
                        int tcp_Port = iniFileMX._localPort;
                        // TryParse always overwrites tcp_Port, so the port comes from the form's
                        // text box; if the text does not parse, no listener is started.
                        if (int.TryParse(_form1.txtBxListenerPort_Text, out tcp_Port) == false)
                        {
                            UpdateStatus(0, "ERROR, LocalPort setting is invalid." + Environment.NewLine);
                            FormMain._keepInServer = false;
                        }
                        else
                        {
                            // The form's IPv6 checkbox chooses how the listener binds.
                            localSrvTCP.IPv6Main(tcp_Port, _form1.chkBxListenIPv6_Checked);
                        }
                    }
                    else
                    {
                        // A listener is already started, so this pass only waits.
                        Thread.Sleep(slp_200);
                    }
                    // Runs after every branch above, including the 200 ms wait.
                    setServerStatus(false);
                }
                else
                {
                    // Server switched off: report it and poll again after 200 ms.
                    setServerStatus(false);
                    Thread.Sleep(slp_200);
                }
            }
        }

        private void DisplayUsage()
        {
            // Prints the usage line at level 0, which shows at every log setting.
            UpdateStatus(0, "IPv6Relay server_name" + Environment.NewLine);
        }
    }
}
