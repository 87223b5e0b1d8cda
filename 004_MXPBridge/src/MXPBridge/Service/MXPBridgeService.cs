/*
 * Hosts the program as a Windows service. OnStart stamps the start time, creates the shutdown
 * event and starts a worker thread in ServiceMain, which runs MXPBridge.Program.mxService_Main and
 * then logs readiness and elapsed seconds. OnStop and OnShutdown both go through OnStop_helper,
 * which closes the main form, signals the event and waits for the worker. Execute is a separate
 * polling loop that runs while _more is true.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Diagnostics;

namespace MXPBridge.Service
{
    public class MXPBridgeService : ServiceBase
    {
        #region Private Fields

        /// <summary>
        /// A static copy of the service name, so the static thisServiceController can find this
        /// service.
        /// </summary>
        private static string _thisServiceName = string.Empty;
        private System.ComponentModel.IContainer components;
        private iniFileMX _ini;
        /// <summary>
        /// Overwritten in OnStart; ServiceMain measures its elapsed time from this value.
        /// </summary>
        public static DateTime _onStartBeginAt = DateTime.Now.AddHours(-12);
        public static bool _shuttingDown = false;
        /// <summary>
        /// Set true in OnStart and false at the end of OnStop_helper; Execute loops while it is
        /// true.
        /// </summary>
        private bool _more;
        private String _timerTestPollSrvc_Text = "timerTestPollSrvc Tick";

        #endregion Private Fields

        #region Protected Fields

        /// <summary>
        /// This thread and the event below are both created in OnStart, so OnStop_helper depends on
        /// OnStart having run first.
        /// </summary>
        protected Thread m_thread;
        protected ManualResetEvent m_shutdownEvent;
        protected TimeSpan m_delay;

        #endregion Protected Fields

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "MELRAVIA_IM-ACXService";
        }

        #endregion Protected Methods

         #region Private Fields

        private string _MXPBridgeIni = "MXPBridge.ini";

        /// <summary>To Find unhandled exceptions.  Use as line number and it shows in the exception </summary>
        private String lineno = "00.00.00";

        #endregion Private Fields

        #region Public Constructors

        public MXPBridgeService()
        {
            this.ServiceName = "MELRAVIA_IM-ACXService";
            _thisServiceName = this.ServiceName;
            // Both flags must be true for the service control manager to deliver OnStop and
            // OnShutdown.
            this.CanStop = true;
            this.CanShutdown = true;
            m_delay = new TimeSpan(0, 0, 0, 10, 0);
            InitializeComponent();
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Writes through the static EventLog API, so src must name an event source that is
        /// registered.
        /// </summary>
        public static void LogWriteEntry(string src, string msg)
        {
            EventLog.WriteEntry(src, msg);
        }

        protected override void OnPause()
        {
            System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", "OnPause() called.");
        }

        protected override void OnShutdown()
        {
            OnStop_helper("OnShutdown()");
            // This is set only after the helper returns, so code running during the stop sequence
            // still sees false.
            _shuttingDown = true;
        }

        protected override void OnStop()
        {
            OnStop_helper("OnStop()");
        }

        private void OnStop_helper(string callerId)
        {
            // The handler receives a null sender and null args, so it must not use either.
            MXPBridge.Program.formMain.Form1_FormClosing(null, null);
            m_shutdownEvent.Set();
            // Join returns after 10000 ms even if the worker is still running, and the stop
            // continues regardless.
            m_thread.Join(10000);  // wait our turn (max 10 seconds)
            base.OnStop();
            _more = false;
        }

        protected override void OnStart(string[] args)
        {
            _onStartBeginAt = DateTime.Now;
            System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", "OnStart(args[" + args.Length.ToString() + "][_EvntLog_WriteEntry=" + FormMain._EvntLog_WriteEntry + "]) called.");

            _more = true;
            ThreadStart ts = new ThreadStart(ServiceMain);
                
            // The event is created before the thread starts, so it exists whenever the worker
            // runs.
            m_shutdownEvent = new ManualResetEvent(false);
            m_thread = new Thread(ts);
            m_thread.Start();
            base.OnStart(args);
        }

        protected override void OnContinue()
        {
            System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", "OnContinue() called.");
        }

        protected void ServiceMain()
        {
            System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", "ServiceMain() CALLING MELRAVIA_IM-ACX.Program.mxService_Main();");
            // Runs synchronously on the worker thread; the summary entry below is written only
            // after it returns.
            MXPBridge.Program.mxService_Main();
            TimeSpan tsDummy = DateTime.Now - _onStartBeginAt;
            // Elapsed time is counted from _onStartBeginAt, set in OnStart; a return 42.5 seconds
            // after OnStart logs 42.5.
            System.Diagnostics.EventLog.WriteEntry("MELRAVIA_IM-ACXService", "ServiceMain(InitFinished) (" + ((int)iniFileMX._mxIsReady >= 7 ? "OK" : "NotOK[" + iniFileMX._mxIsReady.ToString() + "]") + ") (" + tsDummy.TotalSeconds.ToString() + " seconds)" + "MELRAVIA_IM-ACX.Program.mxService_Main();");
        }

        protected int Execute()
        {
            lineno = "00.01.00";
            // Registers the source under its own log the first time. Creating a source needs
            // administrative rights.
            if(!EventLog.SourceExists("MELRAVIA_IM-ACXService"))
            {
                lineno = "00.01.01";
                
                EventLog.CreateEventSource("MELRAVIA_IM-ACXService", "MELRAVIA_IM-ACXSrvLog");
                lineno = "00.01.02";
            }

            lineno = "00.01.03";
            EventLog.WriteEntry("MELRAVIA_IM-ACXService", this.ServiceName + "::Execute()" );

            Int32 nLoop = 0;
            while (_more)
            {
                lineno = "00.01.04";
                // With the 100 ms sleep at the bottom of the loop, a connect or port report
                // happens about every 35 × 100 ms = 3.5 s, plus the time the work itself takes.
                if (++nLoop >= 35)
                {
                    EventLog.WriteEntry("MELRAVIA_IM-ACXService", "Execute(attempt connect).");
                    try
                    {
                        lineno = "00.01.05";
                        nLoop = 0;
                        // When connected, the local port from iniFileMX is sent again on each
                        // pass. Otherwise a new connection to a fixed host and port is attempted.
                        if (DRAVAVEX.MyTcpCliSvcStatic.isConnected())
                        {
                            lineno = "00.01.06";
                            DRAVAVEX.MyTcpCliSvcStatic.sendCommand("ini.localPort = " + iniFileMX._localPort + "." + System.Environment.NewLine);
                            EventLog.WriteEntry("MELRAVIA_IM-ACXService", "ini.localPort = " + iniFileMX._localPort + ".");
                        }
                        else
                        {
                            lineno = "00.01.07";
                            DRAVAVEX.MyTcpCliSvcStatic.Connect("10.11.11.153", 99, "MELRAVIA_IM-ACXService");
                            EventLog.WriteEntry("MELRAVIA_IM-ACXService", "Execute(isConnected() == " + DRAVAVEX.MyTcpCliSvcStatic.isConnected().ToString() + ").");
                        }
                        lineno = "00.01.08";
                    }
                    catch (Exception e)
                    {
                        // Exceptions are logged together with the last lineno checkpoint, and the
                        // loop keeps running.
                        EventLog.WriteEntry("MELRAVIA_IM-ACXService", "Exception002 After[" + lineno + "]: " + e.Message);
                    }
                    lineno = "00.01.10";
                }

                lineno = "00.01.11";
                System.Threading.Thread.Sleep(100); // 0.1 second
            }
            lineno = "00.01.12";
            return 0;
        }

        /// <summary>
        /// Scans all installed services in order and returns null when none has the stored name.
        /// </summary>
        public static System.ServiceProcess.ServiceController thisServiceController()
        {
            System.ServiceProcess.ServiceController[] theSC_ar;

            theSC_ar = System.ServiceProcess.ServiceController.GetServices();
            for(int i = 0 ; i < theSC_ar.Length ; i++)
            {
                if (theSC_ar[i].ServiceName.Equals(_thisServiceName))
                {
                    return theSC_ar[i];
                }
            }
            return null;
        }

        private void timerTestPollSrvc_Tick(object sender, EventArgs e)                  {        }

        #endregion Public Methods
    }
}
