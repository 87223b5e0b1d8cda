/*
 * Holds shared constants and switches for a discovery tool and its master app: a loopback default
 * endpoint, request message strings, test flags, and the rules that decide whether a reported
 * state counts as online. All comparisons ignore case by upper-casing both sides.
 */
using System;

namespace ZENVETIA
{
    public class FOR_MXDiscover
    {
        // Default addr for discovery Tool to register with master App.
        public const string _DEFAULT_IPADDR = "127.0.0.1";
        public const int _DEFAULT_PORT = 85;

        // REQUEST MESSAGE STRINGS
        public const int _reqDataFromTcp_TimeoutSeconds = 1200;
        public const string _SRVRSTART = "CAMERASTATUS";    

        // ON OFF SERVICE REQUESTS STR
        // REQUEST MESSAGE STRINGS
        public const string _SRVRSTATEEVENTS = "GETSTATEEVENTS";
        public const string _SRVR_SILENT = "SILENT";
        public const string _SRVR_LOGING = "LOG";
        public const string _SRVR_loginMilestLater = "loginMilestLater";


        public const bool _testDown_in_HUM_app = false;
        public const bool _testDownCam4 = false;

        public static bool _testDownForce = false;
        public static bool testDownCam4IsOn() { return _testDownForce && _testDownCam4; }
        public static bool testDownNoEnableIsOn() { return _testDownForce; }

        public static string[] _onlineResponsesAll = { "Responding", "Enabled" };
        public static string[] _onlineResponsesAllWoEnab = { "Responding" };
        public static string[] _onlineResponsesTest = { "Responding" };

		/// <summary>
		/// The list of states treated as online; set_onlineResponses may replace it.
		/// </summary>
		public static string[] _onlineResponses = _onlineResponsesAll;      // default

		/// <summary>
		/// Switches to the test list only when the caller is not "HUM" (in any case) and
		/// _testDownForce is set; otherwise the list is left unchanged.
		/// </summary>
		public static void set_onlineResponses( string HumOrMXDISCOVERY)
        {
            if (!HumOrMXDISCOVERY.ToUpper().Equals("HUM") && _testDownForce)
	            if (_testDownForce)  
					_onlineResponses = _onlineResponsesTest;
				else // LEAVE A GATE TO TURN OFF "Enabled" IF THINGS DON'T WORK
	    				_onlineResponses = _onlineResponsesAll;
        }
        /// <summary>
        /// Whole-string match that ignores case, so "responding" matches "Responding".
        /// </summary>
        public static bool AyContainsFullMatch(string[] possibilitiesAy, string tryToFind)
        {
            foreach (string s in possibilitiesAy)
                if (s.ToUpper().Equals(tryToFind.ToUpper()))
                    return true;

            return false;
        }

		public const string _JUSTSTARTED = "JUSTSTARTED";
        /// <summary>
        /// "Responding" is always online. "Enabled" counts only right after "Responding" or
        /// JUSTSTARTED, so ("Enabled", "JustStarted") is true and ("Enabled", null) is false.
        /// </summary>
        public static bool isStateOnline(string state, string prevLastState)
        {
            if (state.ToUpper().Equals("Responding".ToUpper()))
               return true;

			return
            state.ToUpper().Equals("Enabled".ToUpper()) &&
				prevLastState != null &&  
				(prevLastState.ToUpper().Equals("Responding".ToUpper()) ||
					prevLastState.ToUpper().Equals(_JUSTSTARTED.ToUpper()));
        }


    }
}
