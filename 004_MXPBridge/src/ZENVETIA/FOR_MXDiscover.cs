/*
 * Holds constants for a text request protocol: a default loopback address and port, a request
 * timeout, and command words, together with switches for forced-down test modes.
 * set_onlineResponses picks which state names count as online in _onlineResponses. isStateOnline
 * decides, from a state and the one before it, whether a device is online.
 */
using System;

namespace ZENVETIA
{
    public class FOR_MXDiscover
    {
        public const String _DEFAULT_IPADDR = "127.0.0.1";
        public const int _DEFAULT_PORT = 85;
        public const int _reqDataFromTcp_TimeoutSeconds = 1200; //20minutes
        public const String _SRVRSTART = "CAMERASTATUS";
        public const String _SRVRSTATEEVENTS = "GETSTATEEVENTS";
        public const String _SRVR_SILENT = "SILENT";
        public const String _SRVR_LOGING = "LOG";

        public const String _SRVR_loginMilestLater = "loginMilestLater";

        public const bool _testDown_in_HUM_app = false; //normally false!
        public const bool _testDownCam4 = false; //normally false!
        public static bool testDownCam4IsOn() { return _testDownForce && _testDownCam4; }
        public static bool testDownNoEnableIsOn() { return _testDownForce; }
        public static bool _testDownForce = false; //normally false!
        public static String[] _onlineResponsesAll = new string[] { "Responding", "Enabled" };
        // There are issues with statenames=Enabled.  It stays enabled after a restart.
        public static String[] _onlineResponsesAllWoEnab = new string[] { "Responding" };
        public static String[] _onlineResponsesTest = new string[] { "Responding" }; //normally only responding works for test.
        /// <summary>
        /// Starts as the full list and is replaced only by set_onlineResponses.
        /// </summary>
        public static String[] _onlineResponses = _onlineResponsesAll;

        public const String _JUSTSTARTED = "JUSTSTARTED";

        public static void set_onlineResponses(String HumOrMXDISCOVERY)
        {
            // Changes the list only when the argument is not "HUM" in any letter case and
            // _testDownForce is set; it then uses _onlineResponsesTest, and in every other case
            // the current list is kept.
            if (!HumOrMXDISCOVERY.ToUpper().Equals("HUM") && _testDownForce)
            {
                if (_testDownForce)
                {
                    _onlineResponses = _onlineResponsesTest;
                }
                else
                {
                    _onlineResponses = _onlineResponsesAll;
                }
            }
        }
        public static bool AyContainsFullMatch(String[] possibilitiesAy, String tryToFind)
        {
            foreach (String ocurr in possibilitiesAy)
            {
                // Case-insensitive whole-string match, so "responding" finds "Responding" but
                // "Respond" does not.
                if (ocurr.ToUpper().Equals(tryToFind.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }
        public static bool isStateOnline(String state, String prevLastState)
        {
            // "Responding" in any case is online by itself.
            if (state.ToUpper().Equals("Responding".ToUpper()))
            {
                return true;
            }
            if (state.ToUpper().Equals("Enabled".ToUpper()))
            {
                // "Enabled" counts as online only right after "Responding" or _JUSTSTARTED; with
                // no previous state, or any other previous state, it is offline.
                return (prevLastState != null 
                    && (prevLastState.ToUpper().Equals("Responding".ToUpper()) || prevLastState.ToUpper().Equals(_JUSTSTARTED.ToUpper())));
            }
            return false;
        }
    }
}
