/*
 * Filters diagnostic messages by level against ACLogMAX before handing them to ACUtil.Log; errors
 * skip the filter.
 */
using VideoOS.Platform;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Plugin;

using DRAVAVEX.Resources;

namespace DRAVAVEX.Plugin
{
    public class LogFile
    {
        /// <summary>
        /// With 3, levels 0 to 3 are logged; 4 and 5 are dropped.
        /// </summary>
        public const int ACLogMAX = 3;

        public const int L1Line1 = 1;
        public const int LxAreasTo1APt = 3;
        //
        public const int L0Always = 0; //? Log to the log, no matter what the levelMAX setting
        public const int L1MoreFrq = 1;
        public const int L2Norm = 2;
        public const int L3Rare = 3;
        /// <summary>
        /// Equals L3Rare, so these messages are logged.
        /// </summary>
        public const int L4Rarer3 = 3;
        public const int L4Rarer = 4;

        public const int L5Rarest = 5;

        #region ACUtil_Log() indicator

        public static void ACUtil_Log(int lvl5Rarest, string where, string text)
        {
            if (lvl5Rarest <= ACLogMAX)
                ACUtil.Log(false, where, text);
        }

        public static void ACUtil_Err(string where, string text)
        {
            // Sets the error flag and applies no level check.
            ACUtil.Log(true, where, text); //log
        }
        #endregion //ACUtil_Log() indicator
    }
}
