using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PANRServ
{
    public partial class FrmMain : Form
    {
        #region define structures

        /// <summary>
        /// Choice of when to look up access points: only when none are found, never, or every time.
        /// </summary>
        public enum AcPtList
        {
            ifNotFoundLookup,
            neverLookup,
            alwaysLookup
        }
        /// <summary>
        /// One status-log entry held in the circular buffer, so a message can be stored with its
        /// level and time and written later.
        /// </summary>
        public struct UpdateStatLineStruct
        {
            public int logLevel;
            public DateTime dateTime;
            public string message;

            public UpdateStatLineStruct(int logLevel, DateTime dateTime, string message)
            {
                this.logLevel = logLevel;
                this.dateTime = dateTime;
                this.message = message;
            }
        }

        /// <summary>
        /// Log level of each status-line colour, passed on as UpdateStatusLine's level: the lower,
        /// the fewer messages the Log level box needs to show it.
        /// </summary>
        public enum RTB_Colors
        {
            Red = 1,
            Firebrick = 2,
            Cyan = 3,
            Blue = 4,
            DarkGray = 5
        }

        /// <summary>
        /// Log levels of the Basic (Input) listener's status lines.
        /// </summary>
        public enum UpdateStatusLineEnum
        {
            UpdateStatusLine_ACMEventServiceLog = 1,
            UpdateStatusLine_PanrServLogError = 2,
            UpdateStatusLine_ACM_LogError = 2,
            UpdateStatusLine_PanrServLog = 3,
            UpdateStatusLine_ACM_LogEvent = 3
        }

        /// <summary>
        /// Label indexes that SetStatus takes: 1 the request-thread count, 2 the websocket state.
        /// </summary>
        public enum SetStatusLabelEnum
        {
            SetStatusLabel_ACM_ServBAD_ThreadCount = 1,
            SetStatusLabel_WSNotificationsState = 2
        }

        #endregion define structures

        #region delegates

        public delegate string DoAdmitDelegate(long doorId);

        public delegate string DoGetAccessPointsDelegate();

        public delegate string DoGetDoorDelegate(long userId);

        public delegate string DoGetUserDelegate(long userId, bool xNoLoginNeeded);

        public delegate string DoGetUserImagesDelegate(long userId);

        public delegate string DoGetUsersDelegate();

        public delegate string DoGetUsersWithImagesDelegate();

        public delegate string DoLockdownDelegate(long doorId);

        public delegate string DoSetNormalDelegate(long doorId);

        public delegate string DoUnlockDelegate(long doorId);

        public delegate long FindDoorIdFromNameDelegate(string doorName);

        public delegate string GetTenantDelegate();

        public delegate void PATestGetUsersDelegate();

        public delegate void SaveConfigurationDelegate(bool doIt);

        public delegate void SetStatusLabelDelegate(int labelIndex, string stringToAppendToLabel);

        /// <summary>
        /// Address and port passed together as one parameter to a TCP client thread.
        /// </summary>
        private struct TcpClientThreadParameters
        {
            public string ipAddress;

            public int port;
        }

        public delegate void TimeZoneGridDaylightSavingsDeletegate(bool isDaylightSavings);

        public delegate void UpdateStatLineDelegate(int debug, string msg);

        public delegate int UpdateStatSplitDelegate(int outputLevel, string label, string outStr, char splitChar);

        public delegate void UpdateStatusDelegate(int dbug, string msg);

        #endregion delegates

        #region variables

        public static bool ComboBoxWsUserNeeded = true;

        public static bool _checkBoxBasicInFasterBool = true;

        // These are really all part of the Log text box, but they need to have their own updateStatusLine log
        private static readonly object _LockTextBoxLog = new object();
        /// <summary>
        /// Lock object for AccessPtList; take it before reading or changing that list.
        /// </summary>
        public static object _AccessPtListLock = new object();
        /// <summary>
        /// Shared list of access points, guarded by _AccessPtListLock rather than locked on itself.
        /// </summary>
        private static readonly List<AccessPt> AccessPtList = new List<AccessPt>();
        private static string _toolStripStatusLabelReqThCount_Label = "";
        private static string _toolStripStatusLabelWSNotificationsState_Label = "";

        // End of Log Text Box things

        private static string _txtPureAccessUsername_Text_WAS = "";
        private static string _txtPureAccessPassword_Text_WAS = "";

        public static string _txtPureAccessUsername_Text = "";

        /// <summary>
        /// Default byte limit for the log text box, 15000.
        /// </summary>
        public static int comboBoxLogMaxBytes_Int = 15000;

        public static string _txtPureAccessPassword_Text = "";
        public static string _StringPromptedFor = "";

        /// <summary>
        /// Default selected index of the disregard-message combo box.
        /// </summary>
        public static int _cbDisregardMsg_SelectedIdx = 3;

        /// <summary>
        /// Default number of seconds after an admit before the door is locked again.
        /// </summary>
        public static int TbLockXSecondsAfterAdmit = 3;

        private static DialogResult _changedCredentialsDialogResult = DialogResult.OK;

        public static bool ExtraLogChecked = true;

        #endregion variables

        #region structures

        /// <summary>
        /// Snapshot of one access point as plain fields; being a struct, a copy read out of
        /// AccessPtList does not change the list entry.
        /// </summary>
        public struct AccessPt
        {
            public string DeviceType;
            public string MacAddress;
            public string OpenStatus;
            public string LockStatus;
            public bool IsConnected;
            public string Name;
            public long Id;
            public string AlarmStatus;

            public AccessPt(string deviceType, string macAddress, string openStatus, string lockStatus,
                bool isConnected, string name,
                long id, string alarmStatus)
            {
                DeviceType = deviceType;
                MacAddress = macAddress;
                OpenStatus = openStatus;
                LockStatus = lockStatus;
                IsConnected = isConnected;
                Name = name;
                Id = id;
                AlarmStatus = alarmStatus;
            }
        }

        // structure not needed for update of status line, but there are so many args with so few unique combinations, I figured I'd store the data into a 
        // structure and put the structures into a circular buffer of same.

        public static UpdateStatLineStruct[] _UpdtStatLineAy = new UpdateStatLineStruct[50];
        /// <summary>
        /// The read index starts at the last slot, so the first entry read after a wrap-around is
        /// slot zero.
        /// </summary>
        public static int _UpdtStatLineAy_lastReadAt = _UpdtStatLineAy.Length - 1;
        /// <summary>
        /// Lock object shared by code touching the circular status buffer and its read index.
        /// </summary>
        public static object _UpdtStatLineAy_lock = new object();

        #endregion structures
    }
}
