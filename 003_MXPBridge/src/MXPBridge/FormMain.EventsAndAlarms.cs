/*
 * Turns the user grid into separator-joined strings and keeps the alarm grid in step with alarm
 * messages from the event server, on the UI thread. It also builds events and alarms for a device
 * found by keyword or name and sends them through the VideoOS.Platform EnvironmentManager. Both
 * senders store the found device in `_item` and then call process_LcmAndPrepos. That method and
 * the sendXxx/traverseXxx helpers read `_item.FQID` and `_item.GetChildren()`, so they must run
 * only after a sender has set `_item` to a non-null item. A successful send can also fire matrix,
 * user-defined-event and PREPOS preset items whose names match a tag built from
 * MilestoneTriggerBaseName().
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.UI;
using System.Runtime.InteropServices;




namespace MXPBridge
{
   public partial class FormMain : Form
   {
      /////
      ///// getAlarmCells
      /////
      private string getAlarmCells(int fieldNumZeroBase)
      {
         // Walks every row of dataGridViewUsers, reads column fieldNumZeroBase as text, and joins
         // the results with MXSHARE.FOR_ACM._TILDE_STR. Rows whose cell or value is null add
         // nothing.
         string result = "";
         // rowCnt counts every row, including skipped ones, so only row 1 is written without a
         // leading separator. If row 1 is empty, the first text found is appended after a
         // separator to an empty string.
         int rowCnt = 0;
         string text;
         foreach (DataGridViewRow row in dataGridViewUsers.Rows)
         {
            rowCnt++;
            if (row.Cells[fieldNumZeroBase] != null && row.Cells[fieldNumZeroBase].Value != null)
            {
               // Checkbox columns become "true" or "false". A null value is treated as unchecked.
               if (row.Cells[fieldNumZeroBase].ValueType == typeof(CheckBox))
               {
                  DataGridViewCheckBoxCell checkCell = (DataGridViewCheckBoxCell)row.Cells[fieldNumZeroBase];
                  bool isChecked = (checkCell != null && checkCell.Value != null) ? (bool)(checkCell.Value) : false;
                  text = isChecked ? "true" : "false";
               }
               else
               {
                  // This column holds a resend interval in minutes. Text that does not parse is
                  // compared as 12. A value below EmailTimer._SHORTEST_RESEND_MINUTES_ALLOWED / 60
                  // is replaced by "0" in the grid itself. For example, if that constant were 30,
                  // the threshold is 0.5, so "0.25" is rewritten as "0".
                  if (fieldNumZeroBase == constCELLS_FIELD_NUM_4)
                  {
                     float cellIntervalMinutes;
                     if (!(float.TryParse(row.Cells[fieldNumZeroBase].Value.ToString(), out cellIntervalMinutes))) { cellIntervalMinutes = 12.0f; }
                     if (cellIntervalMinutes < ((float)(EmailTimer._SHORTEST_RESEND_MINUTES_ALLOWED) / 60.0f))
                     {
                        cellIntervalMinutes = 0.0f;
                        row.Cells[fieldNumZeroBase].Value = cellIntervalMinutes.ToString();
                     }
                  }
                  // The text comes from the cell again, so unparsable text is returned unchanged
                  // unless the fallback 12 fell below the threshold.
                  text = row.Cells[fieldNumZeroBase].Value.ToString(); 
               }
               if (rowCnt == 1) { result = text; } else {result = result + MXSHARE.FOR_ACM._TILDE_STR + text;}
            }
         }
         return result;
      }

      /////
      ///// foundInUsersTable
      /////
      private bool foundInUsersTable(string assignedTo)
      {
         // Exact, case-sensitive match on trimmed column 0 values. assignedTo must not be null,
         // because Trim is called on it.
         foreach (DataGridViewRow row in dataGridViewUsers.Rows)
         {
            if (row.Cells[0] != null && row.Cells[0].Value != null 
                && (row.Cells[0].Value.ToString().Trim().Equals(assignedTo.Trim())))
            { return true; }
         }
         return false;
      }

      /////
      ///// getRowOfDataGridViewAlarm
      /////
      private DataGridViewRow getRowOfDataGridViewAlarm(string guid)
      {
         // Returns the first alarm row whose _ALRM_GUID cell, trimmed, equals the trimmed guid, or
         // null if none does. The comparison is ordinal and case-sensitive, so the letter case of
         // the GUID text must match.
         foreach (DataGridViewRow row in dataGridViewAlarm.Rows)
         {
            if (row.Cells[_ALRM_GUID] != null && row.Cells[_ALRM_GUID].Value != null
                && (row.Cells[_ALRM_GUID].Value.ToString().Trim().Equals(guid.Trim())))
            { return row; }
         }
         return null;
      }



      /////
      ///// button[*]_Click
      /////
      #region ALIASBUTTOnCLICK

      private void buttonInprogressDeleteMe_Click(object sender, EventArgs e)
      {
      }

      private void buttonCompleted_Click(object sender, EventArgs e)
      {
      }

      #endregion ALIASBUTTOnCLICK

      /////
      ///// Handle messages received from the EventServer regarding any new alarms that are presented (added to the dataGridViewAlarm)
      /////
      #region Mip_Viewer

      public VideoOS.Platform.Proxy.AlarmClient.IAlarmClient LookupAlarmClient(VideoOS.Platform.FQID fqid)
      {
         // Every null link in the chain shows a message box and returns null. The client is always
         // fetched for the master site's ServerId, whatever FQID is passed.
         if (USE_MIP_VIEWER == false) { return null; }

         if (_alarmClientManager == null)
             {
               MessageBox.Show("Error: LookupAlarmClient(_alarmClientManager == null)");
               return null;
             }
         if (EnvironmentManager.Instance == null)
             { 
               MessageBox.Show("Error: LookupAlarmClient(EnvironmentManager.Instance == null)");
               return null;
             }
         if (EnvironmentManager.Instance.MasterSite == null)
             {
               MessageBox.Show("Error: LookupAlarmClient(EnvironmentManager.Instance.MasterSite == null)");
               return null;
             }
         if (EnvironmentManager.Instance.MasterSite.ServerId == null)
             {
               MessageBox.Show("Error: LookupAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId == null)");
               return null;
             }
         return _alarmClientManager.GetAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId);
      }

      private object NewAlarmMessageHandler(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
      {
         // With the viewer off this returns false rather than null.
         if (USE_MIP_VIEWER == false) { return false; }

         // Invoke blocks the calling thread until the UI thread has run this handler again. The
         // original call then returns null.
         if (this.InvokeRequired)
         {
            this.Invoke(new MessageReceiver(NewAlarmMessageHandler), new object[] { message, dest, source });
         }
         else
         {
            try
            {
               Alarm alarm = message.Data as Alarm;
               if (alarm != null)
               {
                  // The Alarm is kept in row.Tag so ChangedEventMessageHandler can find the row
                  // again by EventHeader.ID. The cell values must follow the grid's column order.
                  DataGridViewRow row = new DataGridViewRow();
                  row.Tag = alarm;
                  // Only the first rule's name is shown. An alarm with no rules gets an empty
                  // cell.
                  string ruleName = (alarm.RuleList != null && alarm.RuleList.Count > 0) ? alarm.RuleList[0].Name : "";
                  row.CreateCells(dataGridViewAlarm, new Object[] {
                     alarm.EventHeader.Source.Name,
                     alarm.EventHeader.Timestamp.ToLocalTime(),
                     alarm.Location,
                     alarm.EventHeader.Message,
                     alarm.EventHeader.Type,
                     alarm.EventHeader.Priority,
                     alarm.State,
                     ruleName,
                     alarm.EventHeader.ID.ToString() });

                  dataGridViewAlarm.Rows.Add(row);

                  string userOrNothing = alarm.AssignedTo;
                  // An alarm without an AssignedTo value is booked under "DEFAULT USER" when its
                  // email timer cell is added.
                  if ((userOrNothing == null) || (userOrNothing.Length < 1)) { userOrNothing = "DEFAULT USER"; }
                  addCorrectEmailTimerComboBoxAndCollectionCell(alarm.EventHeader.ID, userOrNothing, _lookItUp, _lookItUp);
               }
            }
            catch (Exception e)
            {
               // Any failure here, including a null EventHeader or Source, is reported through the
               // SDK exception dialog with the current MXSHARE.FOR_MXLIB._ernum.
               EnvironmentManager.Instance.ExceptionDialog("Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): MessageHandler", e);
            }
         }
         return null;
      }

      /////
      ///// Handle messages received from the EventServer regarding any pre-existing alarms that changed (and are updated in the dataGridViewAlarm)(see: NewAlarmMessageHandler)
      /////
      private object ChangedEventMessageHandler(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
      {
         if (USE_MIP_VIEWER == false) { return false; }

         if (this.InvokeRequired)
         {
            // BeginInvoke queues the call without waiting, unlike the Invoke used for new alarms.
            this.BeginInvoke(new MessageReceiver(ChangedEventMessageHandler), new object[] { message, dest, source });
         }
         else
         {
            try
            {
               ChangedAlarmData changedAlarmData = message.Data as ChangedAlarmData;
               if (changedAlarmData != null)
               {
                  // Only HintSingleAlarm changes the grid. Mass updates, multi-deletes and any
                  // other hint are ignored.
                  switch (changedAlarmData.ChangeHint)
                  {
                     case ChangedAlarmData.HintMassUpdateForSource:
                        break;
                     case (ChangedAlarmData.HintMultipleAlarmsDeleted):
                        break;
                     case (ChangedAlarmData.HintSingleAlarm):
                        {
                           // Each row whose tagged alarm has this ID is refreshed from the alarm
                           // client. Its Tag, priority cell and state cell are replaced. If
                           // LookupAlarmClient returns null, the Get call throws and the catch
                           // below reports it.
                           for (int i = 0; i < dataGridViewAlarm.Rows.Count; i++)
                           {
                              Alarm a = dataGridViewAlarm.Rows[i].Tag as Alarm;
                              if (a != null && a.EventHeader.ID == changedAlarmData.AlarmId)
                              {//changedAlarmData.AlarmId appears to be the same as EventHeader.ID

                                 VideoOS.Platform.Proxy.AlarmClient.IAlarmClient alarm_client = LookupAlarmClient(a.EventHeader.Source.FQID);
                                 Alarm changedAlarm = alarm_client.Get(a.EventHeader.ID);
                                 dataGridViewAlarm.Rows[i].Tag = changedAlarm;
                                 dataGridViewAlarm.Rows[i].Cells[_ALRM_PRIORITY].Value = changedAlarm.EventHeader.Priority + "";
                                 dataGridViewAlarm.Rows[i].Cells[_ALRM_STATE].Value = changedAlarm.State + "";
                                 // Any state other than 1 removes the row's email timer cell. The
                                 // row itself stays in the grid.
                                 if (changedAlarm.State != 1)
                                 {
                                    removeEmailTimerComboBoxAndCollectionCell(a.EventHeader.ID);                                    
                                 }
                              }
                           }                           
                        }
                        break;
                  }

               }
            }
            catch (Exception e)
            {
               EnvironmentManager.Instance.ExceptionDialog("Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): MessageHandler", e);
            }
         }
         return null;
      }
      #endregion Mip_Viewer


      /////
      ///// Close gracefully
      /////
      private void OnClose(object sender, System.EventArgs e)
      {
         // The closing flag is set before the filters and server connections are torn down.
         Program._ApplicationClosing = true;
         if (_objCFilter_NewAlarm != null)
         {
            _messageCommunication.UnRegisterCommunicationFilter(_objCFilter_NewAlarm);
         }
         if (_objCFilter_ChangedEvent != null)
         {
            _messageCommunication.UnRegisterCommunicationFilter(_objCFilter_ChangedEvent);
         }
         VideoOS.Platform.SDK.Environment.RemoveAllServers(); // This call is required to Properly close down sockets and threads that are used by the MilestoneInterconnection

      }




      /////
      ///// Events/Alarms buttons
      /////
      #region EVENT&ALARM_BUTTONS
      private void buttonMipSendEvent_Click(object sender, EventArgs e)
      {
         string kyWrd = comboBoxMipItemName.Text;
         // DateTime.MinValue plus 1 second is below the 9-second threshold the senders test, so
         // the sent timestamp becomes DateTime.Now.
         event_SendToEventSrvr(kyWrd, _textBoxEventType_Text, _textBoxMessage_Text, _textBoxEventName_Text, DateTime.MinValue.AddSeconds(1));
      }
      private void buttonMipSendAlarm_Click(object sender, EventArgs e)
      {
         string kyWrd = comboBoxMipItemName.Text;
         alarm_SendToEventSrvr(kyWrd, _textBoxEventType_Text, _textBoxMessage_Text, _textBoxEventName_Text, DateTime.MinValue.AddSeconds(1));
      }

      private void buttonAVRefresh_Click(object sender, EventArgs e)
      {
         AlarmViewer_Fill(ALARMVIEWER_MAXROWCOUNT);
      }

      private void _buttonMipSelectItem_Click(object sender, EventArgs e)
      {
         // On OK the picked item is stored in _itemFromButton and its name is shown on the button.
         // Cancel leaves both unchanged.
         ItemPickerForm itemPicker = new ItemPickerForm();
         itemPicker.AutoAccept = true;
         itemPicker.Init(Configuration.Instance.GetItems());
         if (itemPicker.ShowDialog(_this) == DialogResult.OK)
         {
            _itemFromButton = itemPicker.SelectedItem;
            _buttonMipSelectItem.Text = _itemFromButton.Name;
         }
      }

      #endregion EVENT&ALARM_BUTTONS



      /////
      ///// event_SendToEventSrvr
      ///
      /// messageOption: simple event.
      ///
      /////
      #region EVENT_SENDER_SUBROUTINE
      public string event_SendToEventSrvr(string keywordWithTrailingNumber, string eventType, string message, string eventName, DateTime timestamp)
      {
         // Cleared before the device lookup. On failure it leads the text returned to the caller.
         _returnMsg = "";

         // messageOption is fixed at 1, so only the AnalyticsEvent branch below runs and verbose
         // stays empty.
         int messageOption = 1;

         int countDevicesNotLicensed = 0;
         // countDevicesNotLicensed is filled by reference during the lookup.
         _item = findCamByXmlDeviceCamGuidOrFullName(keywordWithTrailingNumber, _deviceFindMode, 3, ref countDevicesNotLicensed);

         // Each warning shown decrements showDeviceLimitExceeded, so it appears at most as many
         // times as that counter's starting value. Here it is a blocking message box.
         if (countDevicesNotLicensed > 0 && showDeviceLimitExceeded > 0)
         {
            showDeviceLimitExceeded--;
            MessageBox.Show(("Your configuration has " + countDevicesNotLicensed.ToString() + " devices not licensed."
                    + System.Environment.NewLine + "Contact ElroTor to increase licensed devices,"
                    + System.Environment.NewLine + "or remove excess from configuration, and re-export"
                    + System.Environment.NewLine + "to the MELRAVIA_IM-ACX directory."),
                    "Device Count Exceeds License", MessageBoxButtons.OK, MessageBoxIcon.Warning);
         }
         // If the lookup fails, the first alternate item is used only when _itemIfItemNotFndUSEIT
         // is true. Otherwise the second alternate is used if it is set.
         if (_item == null && _itemIfItemNotFound != null && _itemIfItemNotFndUSEIT == true) { _item = _itemIfItemNotFound; }// Bosch alternate
         else if (_item == null && _itemIfItemNotFound2 != null) { _item = _itemIfItemNotFound2; } // BOSCH alternate

         // No device resolved, so nothing is sent. The returned text names the search mode:
         // byKeyword when _deviceFindMode is true.
         if (_item == null) { return _returnMsg + ": with ('" + keywordWithTrailingNumber + "', " + ((_deviceFindMode) ? "byKeyword" : "byWholeString") + ")"; }

         // Create a new event source that originates from the selected camera.
         VideoOS.Platform.Data.EventSource newEventSource = new VideoOS.Platform.Data.EventSource();
         newEventSource.FQID = _item.FQID;

         // Parts are joined with " * ". For example, item "Cam1", message "Door", eventName "E"
         // and type "T" give "Cam1 * Door * E * T".
         newEventSource.Name = _item.Name + " * " + message + " * " + eventName + " * " + eventType;

         string verbose = "";
         if (messageOption == 0) { verbose = ":" + message; }

         // Create a event header which describes the event.
         EventHeader eventHeader = new EventHeader();
         eventHeader.ID = Guid.NewGuid();
         eventHeader.Class = "NewEventToRule";
         eventHeader.Type = eventName;
         // Any timestamp at or before DateTime.MinValue plus 9 seconds is treated as "none" and
         // replaced by the current local time.
         eventHeader.Timestamp = (timestamp > DateTime.MinValue.AddSeconds(9)) ? timestamp : DateTime.Now;
         eventHeader.Message = "MELRAVIA_IM-ACX" + verbose;
         eventHeader.Name = eventName;
         eventHeader.Source = newEventSource;
         eventHeader.CustomTag = eventType;
         eventHeader.PriorityName = "PriorityName";
         eventHeader.Version = "Version";

         // Create the event.
         if (messageOption == 0) //  Option 1. This sends out ONLY an Event !
         {
            // Setup Event Sequence
            EventSequence eventSequence = new EventSequence();
            // Start and end times are set only inside the loop, so with an empty _imageList they
            // stay at their defaults.
            eventSequence.SnapshotImages = new Image[_imageList.Count];
            for (int i = 0; i < _imageList.Count; i++)
            {
               eventSequence.SnapshotImages[i] = _imageList[i];
               eventSequence.StartDateTime = (timestamp > DateTime.MinValue.AddSeconds(9)) ? timestamp : DateTime.Now;
               eventSequence.EndDateTime = (timestamp > DateTime.MinValue.AddSeconds(9)) ? timestamp : DateTime.Now;
            }
            // Setup the event data to be sent out.
            EventData newEvent = new EventData();
            newEvent.EventHeader = eventHeader;
            newEvent.EventSequence = eventSequence;
            // Send the event to the server.
            System.Threading.Thread.Sleep(slp_70);
            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Server.NewEventCommand) { Data = newEvent });
            System.Threading.Thread.Sleep(slp_70);
         }
         else if (messageOption == 1) // Option 2. this will create an AnalyticsEvent.
         {
            // The caller's message goes into Location. The header carries eventName as its Type
            // and eventType as its CustomTag.
            AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            analyticsEvent.EventHeader = eventHeader;
            analyticsEvent.Location = message;
            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Server.NewEventCommand) { Data = analyticsEvent });
         }
         else if (messageOption == 2) // Option 3. this sends an AnalyticsEvent as in Option 2.
         {
            AnalyticsEvent analyticsEvent = new AnalyticsEvent();
            analyticsEvent.EventHeader = eventHeader;
            analyticsEvent.Location = message;
            EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Server.NewEventCommand) { Data = analyticsEvent });
         }
         // The preset, matrix and user-event steps run after the send whichever branch was taken.
         process_LcmAndPrepos();
         // "successful" is returned without any check on how SendMessage fared.
         return "successful";
      }

      private void process_LcmAndPrepos()
      {
         // The parsed command fields are cleared first so a previous command's values cannot be
         // reused by this event.
         localSrvrTCP._Bosch.MonitorOrPosition = "";// clear prev val when not needed
         localSrvrTCP._Bosch.CameraNum = "";// clear prev val when not needed
         localSrvrTCP._Bosch.Command = "";// clear prev val when not needed
         localSrvrTCP._Bosch.CameraName = "";// clear prev val when not needed

         // Both flags are constants, so the outer condition is always true and only the PREPOS
         // prefix test decides.
         bool isMatch__1 = true;
         bool isMatch__L = false;

         if (isMatch__1 || (!(localSrvrTCP._BoschFullCommand.TrimStart().ToUpper().StartsWith("LCM"))))
         {
            if (isMatch__L == false && localSrvrTCP._BoschFullCommand.TrimStart().ToUpper().StartsWith("PREPOS"))
            {
               // The command is split on single spaces. "PREPOS 12 3" gives Command "PREPOS",
               // CameraNum "12" and MonitorOrPosition "3". The prefix test trims leading blanks
               // but the split does not, so " PREPOS 12 3" gives Command "", CameraNum "PREPOS"
               // and MonitorOrPosition "12".
               string[] parts = localSrvrTCP._BoschFullCommand.Split(new[] { ' ' });
               if (parts.Length > 2) { localSrvrTCP._Bosch.MonitorOrPosition = parts[2].Trim(); } else { localSrvrTCP._Bosch.MonitorOrPosition = ""; }
               if (parts.Length > 1) { localSrvrTCP._Bosch.CameraNum = parts[1].Trim(); } else { localSrvrTCP._Bosch.CameraNum = ""; }
               if (parts.Length > 0) { localSrvrTCP._Bosch.Command = parts[0].Trim(); } else { localSrvrTCP._Bosch.Command = ""; }
               localSrvrTCP._Bosch.CameraName = localSrvrTCP._BoschItemName;

               if (this.sendBoschPREPOS(localSrvrTCP._Bosch.CameraName, localSrvrTCP._Bosch.MonitorOrPosition) == _foundAndSubmitted)
               { _xRelay.UpdateStatLine(3, "PREPOS: MELRAVIA_IM-ACX" + this.MilestoneTriggerBaseName() + "_PREPOS_Event submitted."); }
               if (chkBxDebug_Checked)
               {           MessageBox.Show("Event has triggered PREPOS");        }

               // Clearing the command after handling stops the next event from running the same
               // preset again.
               localSrvrTCP._BoschFullCommand = "";// After the fact (for not repeated PREPOS in error).
            }
         }
         // The matrix tag is the fixed prefix plus MilestoneTriggerBaseName() plus "_Event". Any
         // matrix item whose name contains it, ignoring case, is fired.
         if (checkBoxMatrixOnEvent_Checked)
         {
            _xRelay.UpdateStatLine(3, "2.Looking for Matrix containing: MELRAVIA_IM-ACX" + this.MilestoneTriggerBaseName() + "_Event");

            if (this.sendMatrixCommands("MELRAVIA_IM-ACX" + this.MilestoneTriggerBaseName() + "_Event") == _foundAndSubmitted)
            {            _xRelay.UpdateStatLine(3, "Matrix: MELRAVIA_IM-ACX" + this.MilestoneTriggerBaseName() + "_Event submitted.");         }
            if (chkBxDebug_Checked)
            {           MessageBox.Show("Event has triggered the Matrix view in the Smart-Client");         }
         }
         if (checkBoxUserCtrlOnEvent_Checked)
         {
            if (this.sendUserCtrlCommands("MELRAVIA_IM-ACX" + this.MilestoneTriggerBaseName() + "_Event") == _foundAndSubmitted)
            {            _xRelay.UpdateStatLine(3, "User-defined Event: MELRAVIA_IM-ACX" + this.MilestoneTriggerBaseName() + "_Event submitted.");         }
         }
      }

      private int sendBoschPREPOS(string cameraName, string possitionNumber)
      {
         int foundWhat = _foundNone;
         string zStr = "9999";
         formMain_UpdateStatus(3, "In: sendBoschPREPOS(" + cameraName + ", " + possitionNumber.ToString() + ")" + System.Environment.NewLine);

         try
         {

            List<Item> ltl = Configuration.Instance.GetItemsByKind(Kind.Camera, VideoOS.Platform.ItemHierarchy.SystemDefined);
            foreach (Item item in ltl)
            {
               foundWhat = this.traverseTryingToCallBoschPREPOS(item, _item.FQID, cameraName, possitionNumber);
               if (foundWhat == _foundAndSubmitted) break;
            }
         }
         catch (Exception e)
         {        _xRelay.UpdateStatLine(1, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): " + "BoschPREPOS trigger error(" + zStr + ":" + e.Data.ToString() + "): " + e.Message);      }

         return foundWhat;
      }

      private int sendMatrixCommands(string matrixTag)
      {
         // Every top-level matrix item is traversed with no early exit. The return value is the
         // result of the last one, so an earlier success can be replaced by _foundNone.
         int foundWhat = _foundNone;
         string zStr = "9999";
         try
         {
            List<Item> ltl = Configuration.Instance.GetItemsByKind(Kind.Matrix, VideoOS.Platform.ItemHierarchy.SystemDefined);
            foreach (Item item in ltl)
            {
               foundWhat = this.traverseTryingToCallMatrix(item, _item.FQID, matrixTag);
            }
         }
         catch (Exception e)
         {        _xRelay.UpdateStatLine(1, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): " + "Matrix trigger error(" + zStr + ":" + e.Data.ToString() + "): " + e.Message);      }

         return foundWhat;
      }

      private int sendUserCtrlCommands(string UserCtrlTag)
      {
         // Works like sendMatrixCommands but over Kind.TriggerEvent items, which are user-defined
         // events. Again only the last top-level item's result is returned.
         int foundWhat = _foundNone;
         string zStr = "9999";

         try
         {
            Guid mtx = VideoOS.Platform.Kind.TriggerEvent;
            List<Item> ltl = Configuration.Instance.GetItemsByKind(mtx, VideoOS.Platform.ItemHierarchy.SystemDefined);
            foreach (Item item in ltl)
            {
               foundWhat = this.traverseTryingToCallUserCtrl(item, _item.FQID, UserCtrlTag, mtx);
            }
         }
         catch (Exception e)
         {            _xRelay.UpdateStatLine(1, "Error(lineCode:" + MXSHARE.FOR_MXLIB._ernum + "): " + "UserCtrl trigger error(" + zStr + ":" + e.Data.ToString() + "): " + e.Message);         }

         return foundWhat;
      }

      public int traverseTryingToCallBoschPREPOS(Item maybeCameraItem, FQID cameraFQID, string cameraName, string possitionNumber)
      {
         // Searches depth first, children before the item itself, and stops at the first child
         // that reports _foundAndSubmitted. The match is a case-insensitive substring test, so an
         // empty cameraName matches any camera.
         int foundWhat = _foundNone;

         if (maybeCameraItem.HasChildren != VideoOS.Platform.HasChildren.No) { var childList = maybeCameraItem.GetChildren(); foreach (Item item in childList) { foundWhat = traverseTryingToCallBoschPREPOS(item, _item.FQID, cameraName, possitionNumber); if (foundWhat == _foundAndSubmitted) { break; } } }
         if (foundWhat != _foundAndSubmitted && maybeCameraItem.FQID.Kind == Kind.Camera && maybeCameraItem.Name.ToUpper().Contains(cameraName.ToUpper()))
         {
            System.Threading.Thread.Sleep(slp_70);

            _xRelay.UpdateStatLine(4, "About to attempt PREPOS..." + _item.Name + " " + localSrvrTCP._Bosch.MonitorOrPosition);
            // Presets are looked up among the children of _item, the device the sender resolved,
            // not the matched camera item. The first child whose name equals MonitorOrPosition,
            // ignoring case and outer blanks, gets a TriggerCommand.
            var childList = _item.GetChildren();
            foreach (Item item in childList) { 
               if (item != null && item.Name.Trim().ToUpper().Equals(localSrvrTCP._Bosch.MonitorOrPosition.Trim().ToUpper())) 
                  { 
                     VideoOS.Platform.Messaging.Message message = new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.Control.TriggerCommand); 
                     EnvironmentManager.Instance.SendMessage(message, item.FQID); 
                     _xRelay.UpdateStatLine(3, "Ran Preset: '" + _item.Name + "' " + item.Name); 
                     break; 
                  }
               }

            System.Threading.Thread.Sleep(slp_70);
            // Marked submitted even if no preset child matched, which ends the search at the first
            // camera whose name matches.
            foundWhat = _foundAndSubmitted;
         }

         return foundWhat;
      }

      public int traverseTryingToCallMatrix(Item maybeMtxItem, FQID cameraFQID, string matrixTag)
      {
         int foundWhat = _foundNone;
         // All children are visited with no early exit. foundWhat keeps only the last child's
         // result, and that value decides whether this item may also fire.
         if (maybeMtxItem.HasChildren != VideoOS.Platform.HasChildren.No) { var childList = maybeMtxItem.GetChildren(); foreach (Item item in childList) { foundWhat = this.traverseTryingToCallMatrix(item, _item.FQID, matrixTag); } }
         bool isMatch = foundWhat != _foundAndSubmitted && maybeMtxItem.FQID.Kind == Kind.Matrix && maybeMtxItem.Name.ToUpper().Contains(matrixTag.ToUpper());
         if (isMatch) { _xRelay.UpdateStatLine(3, "Firing Matrix \"" + maybeMtxItem.Name + "\""); }
         else { _xRelay.UpdateStatLine(4, "[" + isMatch + "](" + foundWhat + " != " + _foundAndSubmitted + " && " + (maybeMtxItem.FQID.Kind == Kind.Matrix) + " && " + maybeMtxItem.Name + ".Contains(" + matrixTag + "))"); }
         if (isMatch)
         {
            System.Threading.Thread.Sleep(slp_70);
            // The trigger is addressed to the matrix item and carries cameraFQID, the resolved
            // device, as its related FQID.
            VideoOS.Platform.Messaging.Message message = new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.Control.TriggerCommand, cameraFQID);
            EnvironmentManager.Instance.SendMessage(message, maybeMtxItem.FQID);
            System.Threading.Thread.Sleep(slp_70);

            foundWhat = _foundAndSubmitted;
         }

         return foundWhat;
      }

      public int traverseTryingToCallUserCtrl(Item maybeUsrCtlItem, FQID cameraFQID, string userCtrlTag, Guid guidNeeded)
      {
         int foundWhat = _foundNone;
         // Same traversal and match rule as traverseTryingToCallMatrix, but for items whose Kind
         // equals guidNeeded.
         if (maybeUsrCtlItem.HasChildren != VideoOS.Platform.HasChildren.No) { var childList = maybeUsrCtlItem.GetChildren(); foreach (Item item in childList) { foundWhat = this.traverseTryingToCallUserCtrl(item, _item.FQID, userCtrlTag, guidNeeded); } }
         if (foundWhat != _foundAndSubmitted && maybeUsrCtlItem.FQID.Kind == guidNeeded && maybeUsrCtlItem.Name.ToUpper().Contains(userCtrlTag.ToUpper()))
         {
            System.Threading.Thread.Sleep(slp_70);
            VideoOS.Platform.Messaging.Message message = new VideoOS.Platform.Messaging.Message(VideoOS.Platform.Messaging.MessageId.Control.TriggerCommand, cameraFQID);
            EnvironmentManager.Instance.SendMessage(message, maybeUsrCtlItem.FQID);
            System.Threading.Thread.Sleep(slp_70);

            foundWhat = _foundAndSubmitted;
         }

         return foundWhat;
      }
      #endregion EVENT_SENDER_SUBROUTINE



      //// //// ////
      //Alarm Sender//
      ///// ///// /////



      /////
      ///// alarm_SendToEventSrvr
      /////
      #region ALARM_SENDER_SUBROUTINE

      public string alarm_SendToEventSrvr(string keywordWithTrailingNumber, string eventType, string message, string eventName, DateTime timestamp)
      {
         // The XRelay._lineTag01 assignments through this method record the last step reached in a
         // static field.
         _returnMsg = "";

         int countDevicesNotLicensed = 0;
         XRelay._lineTag01 = "B4FindCam";
         _item = findCamByXmlDeviceCamGuidOrFullName(keywordWithTrailingNumber, _deviceFindMode, 3, ref countDevicesNotLicensed);
         XRelay._lineTag01 = "A4FindCam1";
         if (countDevicesNotLicensed > 0 && showDeviceLimitExceeded > 0)
         {
            showDeviceLimitExceeded--;
            _xRelay.UpdateStatLine(1, "Device Count Exceeds License. Your configuration has " + countDevicesNotLicensed.ToString() + " devices not licensed."
                    + System.Environment.NewLine + "Contact ElroTor to increase licensed devices,"
                    + System.Environment.NewLine + "or remove excess from configuration, and re-export"
                    + System.Environment.NewLine + "to the MELRAVIA_IM-ACX directory.");
         }
         XRelay._lineTag01 = "A4FindCam2";
         // s1 records which source supplied _item. It goes into EventSource.Description and keeps
         // the first alternate from firing matrix items.
         string s1 = "Normal_ItemSrc";
         if (_item == null && _itemIfItemNotFound != null && _itemIfItemNotFndUSEIT == true) { _item = _itemIfItemNotFound; s1 = "Alt1_ItemSrc"; } // Bosch alternate
         else if (_item == null && _itemIfItemNotFound2 != null) { _item = _itemIfItemNotFound2; s1 = "Alt2_ItemSrc:" + _itemIfItemNotFound2Src; } // BOSCH alternate

         if (_item == null) { return _returnMsg + ":(_item == null): with ('" + keywordWithTrailingNumber + "', " + ((_deviceFindMode) ? "byKeyword" : "byWholeString") + ")"; }
         XRelay._lineTag01 = "A4FindCam3";
         // When the first alternate is used, the source name starts with _itemIfItemNotFoundName
         // instead of the item's own name.
         string s2 = (s1 == "Alt1_ItemSrc") ? _itemIfItemNotFoundName : _item.Name;
         VideoOS.Platform.Data.EventSource newEventSource = new VideoOS.Platform.Data.EventSource() { FQID = _item.FQID, Name = s2 + " * " + message + " * " + eventName + " * " + eventType, Description = s1 };
         XRelay._lineTag01 = "A4FindCam4";

         // Unlike the event sender, Type is fixed to "MXPBridge" and Message is the caller's
         // message.
         EventHeader eventHeader = new EventHeader()
         {
            ID = System.Guid.NewGuid(),
            Class = "NewEventToRule",
            Type = "MXPBridge",
            Timestamp = (timestamp > DateTime.MinValue.AddSeconds(9)) ? timestamp : DateTime.Now,
            Message = message,
            Name = eventName,
            Source = newEventSource,
            CustomTag = eventType,
            PriorityName = "PriorityName",
            Version = "Version"
         };

         XRelay._lineTag01 = "A4FindCam5";
         // The alarm carries fixed category and description text and the state name "New". It is
         // sent as NewAlarmCommand.
         Alarm alarm = new Alarm();
         alarm.EventHeader = eventHeader;
         alarm.Location = message;
         alarm.CategoryName = "CategoryName";
         alarm.Description = "Description";
         alarm.StateName = "New";

         XRelay._lineTag01 = "A4FindCam6";
         EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.Server.NewAlarmCommand) { Data = alarm });
         
         XRelay._lineTag01 = "A4FindCam7";
         // The matrix tag ends in "_Alarm". It is skipped when the device came from the first
         // alternate, while user-defined events below fire for any source.
         if (checkBoxMatrixOnAlarm_Checked && s1 != "Alt1_ItemSrc")
         {
            XRelay._lineTag01 = "A4FindCam8";
            _xRelay.UpdateStatLine(3, "1.Looking for Matrix containing: MELRAVIA_IM-ACX" + this.MilestoneTriggerBaseName() + "_Alarm");

            if (this.sendMatrixCommands("MELRAVIA_IM-ACX" + this.MilestoneTriggerBaseName() + "_Alarm") == _foundAndSubmitted)
            { _xRelay.UpdateStatLine(3, "Matrix: MELRAVIA_IM-ACX" + this.MilestoneTriggerBaseName() + "_Alarm submitted."); }
            if (chkBxDebug_Checked)
            { _xRelay.UpdateStatLine(1, "Alarm has triggered the Matrix view in the Smart-Client"); }
         }
         if (checkBoxUserCtrlOnAlarm_Checked)
         {
            XRelay._lineTag01 = "A4FindCam8uc";
            if (this.sendUserCtrlCommands("MELRAVIA_IM-ACX" + this.MilestoneTriggerBaseName() + "_Alarm") == _foundAndSubmitted)
            { _xRelay.UpdateStatLine(3, "User-defined Event: MELRAVIA_IM-ACX" + this.MilestoneTriggerBaseName() + "_Alarm submitted."); }
         }

         XRelay._lineTag01 = "A4FindCam9";
         // As in the event path, the PREPOS and event-tagged matrix steps follow the alarm. Matrix
         // and user-event firing there depend on the separate OnEvent checkboxes.
         process_LcmAndPrepos();

         // Returned regardless of whether the alarm or any trigger was delivered.
         return "successful";
      }
      #endregion ALARM_SENDER_SUBROUTINE

   }

}
