using System;

namespace ZENVETIA
{
    public class FOR_LORDADOR
    {
        public const String _SYSTEM_ACTRL_ALIVE = "SYSTEM_"; //_actrlIntegratorState file name. (XP) Contains status of actrlintegrator.exe that was running prior to the XP.ACTrl.DirectIntergrator exit.
        /// <summary>
        /// Seconds without status events before the app shuts down to be restarted.
        /// </summary>
        public static int _AccessCtrlCallMaxNoCallSeconds = 2100; //2100 = 35 minutes w/o status events from Milestone_XProtect.Service.exe => Do a shut down of app and wait for it to restart via xp.Act driect service.
    }
}
