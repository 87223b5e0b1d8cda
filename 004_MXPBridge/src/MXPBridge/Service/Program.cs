/*
 * Entry point that runs MXPBridgeService under the service control manager, plus the level test
 * that decides whether a service log message is written.
 */
using System;
using System.ServiceProcess;

namespace MXPBridge.Service
{
    static class Program
    {
        #region  Public Fields

        public const Int32 _srvcLog3Normal = 3;
        public const Int32 _srvcLog4More = 4;
        public const Int32 _srvcLog5MorePlus = 5;
        public const Int32 _srvcLog6Most = 6;

        public static Int32 _srvcLogLEVEL = _srvcLog3Normal;

        #endregion  Public Fields

        #region  Public Methods

        /// <summary>
        /// A message is logged when its level is at most the selected index of the main form's log
        /// combo box. For example, index 4 passes levels 3 and 4 but not 5.
        /// </summary>
        public static bool doLog(Int32 serviceLogLevelForThisMsg)
        {
            return (serviceLogLevelForThisMsg <= MXPBridge.Program.formMain.comboBxLogCtrl_SelectedIndex);
        }
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new MXPBridgeService() 
			};
            ServiceBase.Run(ServicesToRun);
        }
        #endregion
    }
}
