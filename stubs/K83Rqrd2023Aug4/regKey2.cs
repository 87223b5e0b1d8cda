// Stand-in for the licence library K83Rqrd2023Aug4 (class regKey2) that MXPBridge's licence check
// calls; the library itself can't be had here. It is compiled into MXPBridge beside the project's
// regKey2Aid, whose members (openRedirectOutputTo, do_MAC_ADDR_Output, closeRedirectOutputTo)
// Program calls through regKey2. It refuses: no key line is valid, no trial builder is found, no
// generation word matches, and it makes no key.
using System;

namespace K83Rqrd2023Aug4
{
    public class regKey2 : MXPBridge.regKey2Aid
    {
        /// <summary>Separator characters of the two key-line formats; Program tries both.</summary>
        public static char _sepChrNew = ':';
        public static char _sepChrWas = '-';
        public static char _sepChr_toTry = _sepChrNew;

        /// <summary>The MAC address text that stands for "any MAC address".</summary>
        public static string _nonRestrictedMAC = "000000000000";

        public static double trialDaysAllow = 0;
        public static string trialMacAddr = "";

        /// <summary>Generation words: none here, so no command line argument matches.</summary>
        public static string regk() { return null; }
        public static string regk_alt() { return null; }

        /// <summary>No key line is valid; the outputs are left as they came.</summary>
        public static bool isKeyValidLimit(string keyLine, ref int devicesAllowed, ref double expirationDate, ref string expirationDateLbl)
        {
            return false;
        }

        /// <summary>Makes no key.</summary>
        public static string makeRegistrationKeyLimit(string macAddr, int devicesAllowed, double daysAllowed, ref bool keysPadded)
        {
            return string.Empty;
        }

        /// <summary>One byte per character, as SharedFiles.myTools.strToByteAy.</summary>
        public static byte[] strToByteAy(string s)
        {
            return SharedFiles.myTools.strToByteAy(s);
        }

        /// <summary>No trial builder is found.</summary>
        public static string[] Check4Trial(string trialFileName, out string progressFilePath)
        {
            progressFilePath = null;
            return null;
        }

        public static void findRegKTrial(string arg0, string arg1, string arg3) { }

        public static bool nowSettingATrialLicense() { return false; }

        public static void setToNotRegKTrial() { }

        /// <summary>The device limit stays as given; nothing to tell the operator.</summary>
        public static string trialDevicesAllow(ref int maxDevices) { return null; }

        /// <summary>There are no trial builders to write out.</summary>
        public static bool OutputAllTrialLicBuilders(string outFileName) { return false; }

        /// <summary>Encodes nothing: returns the number of entries encoded, 0.</summary>
        public static int encodeAllInFile(string fileName, out string progressFilePath, string tempFileName)
        {
            progressFilePath = null;
            return 0;
        }
    }
}
