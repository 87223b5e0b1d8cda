/*
 * Reports which door system and app mode are in effect by reading static settings on iniFileMX and
 * FormMain, and holds codes for log timestamp styles and report methods. The two combined checks
 * build on the door system check plus the saved app mode.
 */
using System;
using MXSHARE;
using MXPBridge;

namespace MXSHARE
{
    public class FOR_MXLIB
    {
        public static string _ernum = "00000";

        //set this to false if you want to exclude the Zk driver in the plugin
        public const bool _includeZK = false;

        public static bool isMELRAVIA()
        {
            // Equals here is an exact, case-sensitive match, so "dmp" or "Melravia" gives false.
            if (MXPBridge.iniFileMX._doorSys.Equals("MELRAVIA")) return true;
            return false;
        }

        public static bool isDMP()
        {
            if (MXPBridge.iniFileMX._doorSys.Equals("DMP")) return true;
            return false;
        }

        /// <summary>
        /// The source depends on FormMain.saveIniWithTrue_AppMode_Idx. When it is true, the saved
        /// app mode 2 or the door system text decides. Otherwise only the form's combo box index 2
        /// decides. Each call writes an event log entry that carries srcOfCall. Any exception shows
        /// a message box and returns false.
        /// </summary>
        public static bool isACM(int srcOfCall)
        {
            try
            {
                if (MXPBridge.FormMain.saveIniWithTrue_AppMode_Idx)
                {
                    MXPBridge.Program.EventLog_WriteEntry(5, "MELRAVIA_IM-ACXService", "isACM1." + srcOfCall.ToString() + "(" + iniFileMX._appMode.ToString() + ", " + iniFileMX._doorSys + ")");
                    if (iniFileMX._appMode == 2) return true;
                    if (iniFileMX._doorSys.Equals("ACM")) return true;
                    return false;
                }
                else
                {
                    MXPBridge.Program.EventLog_WriteEntry(5, "MELRAVIA_IM-ACXService", "isACM2." + srcOfCall.ToString() + "(" + FormMain.current_comboBxAppMode_Idx.ToString() + ")");
                    return (FormMain.current_comboBxAppMode_Idx == 2);
                }
            }
            catch (StackOverflowException thisStackOverflowException)
            {
                MXPBridge.MessageBoxCP.Show("bool isACM(" + srcOfCall.ToString() + "): " + thisStackOverflowException.Message + Environment.NewLine + thisStackOverflowException.StackTrace, "StackOverflowException");
            }
            catch (Exception thisException)
            {
                MXPBridge.MessageBoxCP.Show("bool isACM(" + srcOfCall.ToString() + "): " + thisException.Message + Environment.NewLine + thisException.StackTrace, "Exception");
            }
            return false;
        }

        public static bool isSC2DMP()
        {
            // This requires app mode 0, and the next check requires mode 1, so at most one of the
            // two is true.
            return (FOR_MXLIB.isDMP() && iniFileMX._appMode == 0);
        }

        public static bool isDMP2MILST()
        {
            return (FOR_MXLIB.isDMP() && iniFileMX._appMode == 1);
        }

        /// <summary>
        /// There are four timestamp styles, 0 to 3, running from no stamp to date only.
        /// </summary>
        public const int _LOGTS_NO_STAMP = 0;
        public const int _LOGTS_DATE_TIME = 1;
        public const int _LOGTS_TIME_ONLY = 2;
        public const int _LOGTS_DATE_ONLY = 3;

        public const int RMETHOD_MIPALARM = 0;
        public const int RMETHOD_MIPEVENT = 1;
        public const int RMETHOD_MIPEVENTORALARM = 2;
        public const int RMETHOD_RAW = 3;
    }
}
