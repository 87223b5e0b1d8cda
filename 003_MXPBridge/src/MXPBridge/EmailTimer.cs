/*
 * Schedules and handles a delayed reminder email for one alarm and one assignee using a WinForms
 * Timer, with all shared state and UI reached through FormMain._this. When the timer fires, OnTick
 * reloads the alarm, and if it is still in state 1 it emails the address from the grid and writes
 * the running email count into the alarm through the alarm client. It then stops its own timer and
 * asks FormMain either to reschedule it for sendNext hours or to remove it. ToString builds the
 * '*'-separated row shown in the UI, and ToAlarmGuidFromToString reads the alarm Guid back out of
 * such a row.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Data;
using VideoOS.Platform.UI;
using System.ServiceModel;
using VideoOS.Platform.Proxy.EventQueryWS;
using VideoOS.Platform.Proxy.AlarmClient;

namespace MXPBridge
{
    class EmailTimer
    {
        /// <summary>
        /// Alarm that this timer watches; OnTick reloads it by this Guid each time it fires.
        /// </summary>
        public Guid _alarmGuid;
        public string _assignedTo;
        /// <summary>
        /// Time the next tick is expected, shown first by ToString.
        /// </summary>
        public DateTime _time;
        public Timer _timer;
        /// <summary>
        /// Number of emails already sent for this alarm; it is written into the alarm text as
        /// "{C:n}" on each tick while the alarm is still new.
        /// </summary>
        public int _alreadyEmailedCount;

        public EmailTimer(Guid alarmGuid, string assignedTo, float hours, int alreadyEmailedCount)
        {
            this._alarmGuid = alarmGuid;
            this._assignedTo = assignedTo;
            this._alreadyEmailedCount = alreadyEmailedCount; 

            this._timer = new Timer();
            this._timer.Tick += new EventHandler(OnTick);
            // Converts hours to milliseconds, so 0.5 hours gives 1,800,000. The result must fit an
            // int (about 596 hours at most), and the WinForms Timer rejects an interval of zero or
            // less.
            this._timer.Interval = (int)(hours * 60f * 60f * 1000f);
            this._timer.Enabled = true;
            this._time = DateTime.Now.AddHours(hours);
        }
        public void hours(float hours)
        {
            this._timer.Interval = (int)(hours * 60f * 60f * 1000f);
        }

        public void enabled(bool start)
        {
            if (start)
            {
                this._timer.Start();
                // Recomputes the due time from now, so an interval of 1,800,000 ms puts _time 30
                // minutes ahead.
                this._time = DateTime.Now.AddMilliseconds(this._timer.Interval);
            }
            else
                this._timer.Stop();
        }

        /// <summary>
        /// Static, so it is shared by every EmailTimer, and the debug notice appears only once per
        /// process.
        /// </summary>
        static private bool firstSendEmailInDebugMode = true; 

        /// <summary>
        /// Minimum resend gap in minutes; OnTick divides it by 60 to compare it with sendNext,
        /// which is in hours, so 2 minutes becomes about 0.033 hours.
        /// </summary>
        public static float _SHORTEST_RESEND_MINUTES_ALLOWED = 2;
        private void OnTick(object myObject, EventArgs myEventArgs)
        {
             // Progress marker that the catch block adds to its message, showing the last step
             // reached before a failure.
             string errorLogSaying = "00000";
            try
            {
                        VideoOS.Platform.Data.Alarm alm = FormMain._this.getAlarm(this._alarmGuid);
errorLogSaying = "00010";
                        // Only state 1 counts as still new; in any other state no email is sent
                        // and the timer is removed below.
                        bool stillNew = (alm.State == 1);
errorLogSaying = "00020";
                        EmailSender e = new EmailSender(FormMain._this.textBoxEmailSrvr_Text, FormMain._this.textBxEmailPort, FormMain._this.textBoxEmailFrom_Text, false);
errorLogSaying = "00030";
                        // Starting values passed by ref; getAlarmEmailFROM_GRID may overwrite them
                        // with the assignee's grid settings.
                        bool sendBool = false; float sendMinutes = 0.5f; float sendNext = 12;
errorLogSaying = "00040";
                        string mt = FormMain._this.getAlarmEmailFROM_GRID(this._assignedTo, ref sendBool, ref sendMinutes, ref sendNext);
errorLogSaying = "00050";
                        if (stillNew)
                        {
errorLogSaying = "01000";
                            string errorMsg = null;
                            // In debug mode no email is sent and errorMsg stays null, so the count
                            // below still goes up.
                            if (!FormMain._this.chkBxDebug_Checked) errorMsg = e.sendEmail(mt, FormMain._this.textBoxEmailSubject_Text, "This is a test from MELRAVIA_IM-ACX.");
                            else
                                if (firstSendEmailInDebugMode){
                                    firstSendEmailInDebugMode = false;
                                    MessageBox.Show("NowInDEBUG: SO NO sendEmail().");
                                }
errorLogSaying = "01010";

                                if (errorMsg == null)
                                {
                                    // Success, so we record the email (for limited repeating)
errorLogSaying = "02000";
                                    this._alreadyEmailedCount++;
                                }

                            // Looks up the alarm client from the alarm's source FQID so the update
                            // below goes to that source.
                            IAlarmClient alarmClient = FormMain._this.LookupAlarmClient(alm.EventHeader.Source.FQID);
errorLogSaying = "01020";
                            // Keeps the alarm's state and priority, re-asserts the assignee, and
                            // records the new email count in the alarm text.
                            alarmClient.UpdateAlarm(this._alarmGuid, "{C:" + this._alreadyEmailedCount.ToString() + "} {created by MELRAVIA_IM-ACX}", (int)alm.State, (int)alm.EventHeader.Priority, DateTime.UtcNow, this._assignedTo);
errorLogSaying = "01030";
                        }
                        // Each tick fires only once; a further email depends on FormMain
                        // rescheduling this alarm below.
                        this._timer.Enabled = false;
                        if (FormMain._this.chkBxDebug_Checked) MessageBox.Show("emlSendApproved(" + stillNew + ") && sendBool(" + sendBool + ") && sendNext(" + sendNext + ") >= _SHORTEST_RESEND_HOURS_ALLOWED");
                        // Reschedules only if the alarm is still new, the grid enables sending,
                        // and sendNext is at least the minimum, so a sendNext of 0.02 hours is
                        // removed.
                        if (stillNew && sendBool != false && sendNext >= _SHORTEST_RESEND_MINUTES_ALLOWED/60)
                        {
errorLogSaying = "03000";
                            int updateWherePosDone = FormMain._this.updateEmailTimerComboBoxAndCollectionCell(this._alarmGuid, this._assignedTo, sendNext, this._alreadyEmailedCount);
                            // Return code 2 means the combo box was updated, 1 the collection, 0
                            // neither, and any other value both.
                            if (FormMain._this.chkBxDebug_Checked) MessageBox.Show(updateWherePosDone == 2 ? "ComoboBoxUpdated" : (updateWherePosDone == 1 ? "CollectionUpdated" : (updateWherePosDone == 0 ? "NoETUpdated" : "BothUpdated")));
errorLogSaying = "03010";
                        }
                        else
                        {
errorLogSaying = "03020";
                            // The alarm was handled, sending is disabled, or the gap is too short,
                            // so FormMain drops this timer entirely.
                            FormMain._this.removeEmailTimerComboBoxAndCollectionCell(this._alarmGuid);
                        }
			} catch(Exception ex)
			{
				// Any failure, including a missing alarm or alarm client, ends up here, and the
				// tick's remaining steps are skipped.
				MessageBox.Show("Error Sending Email(errorB4." + errorLogSaying + "):" + ex.Message);
			}
        }
        public override string ToString()
        {
		    // Fields are joined with " * " in the order that ToAlarmGuidFromToString indexes.
		    string sendEmailStrOn = FormMain._this.getAlarmEmailFROM_GRID(_assignedTo);
			alarmGuid_ToSTRING_Idx = 3; // 3 is the cell |0.Time2Re-send 1._assignedTo 2.mt 3.alarm.GuidString| CHANGE HERE IF COLUMNS CHANGE
            return this._time.ToString() + " * " + _assignedTo + " * " + sendEmailStrOn + " * " + this._alarmGuid.ToString(); 
        }

        private static int alarmGuid_ToSTRING_Idx = 3;
        /// <summary>
        /// Splits on '*' and trims field 3, so "t * a * m * g" gives "g"; a string with fewer than
        /// three fields gives "".
        /// </summary>
        public static string ToAlarmGuidFromToString(string EmailTimer_ToString)
        {
            string[] wordsByAstrix = EmailTimer_ToString.Split('*');
            if (wordsByAstrix == null || wordsByAstrix.Length <= 2) return "";
            return wordsByAstrix[alarmGuid_ToSTRING_Idx].Trim();
        }
    }
}
