/*
 * Handles the main form's configuration screens: it loads MXPBConfig.xml, copies it into a fixed
 * template held in _doc2/_opConfig2, and sorts the VideoOS platform camera items into active and
 * available lists. Activating a camera adds a TcpCamera element under _tcpCamerasNode. Each
 * camera's device elements and their four flag children are edited through the list boxes and
 * check boxes. The edited tree is written back through
 * Configuration.Instance.SaveOptionsConfiguration. _ignoreCheckBoxChange is raised around code
 * that sets check boxes so the change handlers do not write to the XML, and loadConfiguration must
 * run first because the editing handlers rely on _tcpCamerasNode. The rest covers shutdown, log
 * font and colours, tray minimising, window placement, the application-mode switch and alarm grid
 * row selection.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using MXSHARE;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.ConfigurationItems;
using VideoOS.Platform.Client;

namespace MXPBridge
{
   public partial class FormMain : Form
   {
      /// <summary>
      /// Loads each file picked in the dialog as a Bitmap and shows the first one as a preview.
      /// </summary>
      private void buttonMipImgSelect_Click(object sender, EventArgs e)
      {
         OpenFileDialog fileDlg = new OpenFileDialog();
         if (fileDlg.ShowDialog(_this) == DialogResult.OK)
         {
            string[] fileNames = fileDlg.FileNames;
            // A new list is created on every accepted dialog, so images from an earlier selection
            // are dropped rather than merged.
            _imageList = new List<System.Drawing.Image>();
            foreach (string fn in fileNames)
            {
               // A file that cannot be decoded as a bitmap is skipped silently, so the list can
               // end up shorter than the selection or even empty.
               try
               {
                  System.Drawing.Image img = new System.Drawing.Bitmap(fn);
                  _imageList.Add(img);
               }
               catch { }
            }
            if (_imageList.Count > 0)
            {
               // The preview is a new Bitmap resized to the picture box, so the image kept in
               // _imageList stays at its original size.
               pictureBoxSample.Image = new Bitmap(_imageList[0], pictureBoxSample.Size);
            }
         }
      }

      #region XProtect Smart Client - Plug-in Example dependent methods
      /// <summary>
      /// Shutdown runs in this order: abort busy listener threads, clear _keepInForm, stop the door
      /// WCF service and the main listener, then persist the ini and call OnClose. Any exception
      /// while aborting threads is swallowed so the remaining steps still run.
      /// </summary>
      public void Form1_FormClosing(object sender, FormClosingEventArgs e)
      {
         try
         {
            //Exit Socket Listeners
            for (int _z = 0; _z < localSrvrTCP._listening_threadAy.Length; _z++)
            {
               // Only slots that hold a thread and are flagged as not available are aborted. For
               // each one the shared count is decremented before it is shown in status 902, e.g. 3
               // busy threads take the count from 3 to 0.
               if ((localSrvrTCP._listening_threadAy[_z] != null) && (!localSrvrTCP._listening_threadAvaiableAy[_z]))
               {
                  localSrvrTCP._listening_threadAy[_z].Abort();
                  _xRelay.UpdateStatLine(1, "EXITING connection");
                  _xRelay.UpdateStatus(902, (--localSrvrTCP._listening_threadAvaiableAy_Count).ToString());
               }
            }  
         }
         catch (System.Exception)
         {
         }

         // Cleared before the stop calls so that code checking _keepInForm sees the form as
         // leaving while the services shut down.
         _keepInForm = false;
         
         //Go ahead and exit if not already exiting
         buttonDoorWcfSrvcStop_Click(null, null);
         buttonStop_Click(null, null);
         // When the program is exiting early, the ini is not written and OnClose is not called, so
         // settings from a half-started run are not saved.
         if (Program._appExitEarly == false)
         {
            _ini.writeAllVariables();
            OnClose(sender, e); 
         }
      }

      private void Form1_FormClosed(object sender, FormClosedEventArgs e) { }
      #endregion

      private void textBoxRemoteHost_TextChanged(object sender, EventArgs e) { }

      #region MXPBridge Config file

      private void buttonConfigReadIn_Click(object sender, EventArgs e)
      {
         loadConfiguration();
      }

      private void buttonConfigSave_Click(object sender, EventArgs e)
      {
         saveConfiguration();
      }

      /// <summary>
      /// Load configluration from file
      /// </summary>
      private void loadConfiguration()
      {
         // The file is parsed into _opConfig1, then normalised into the template in _opConfig2,
         // and the camera lists are rebuilt from that copy.
         XmlDocument doc1 = new XmlDocument();
         // A null resolver stops XmlDocument from fetching external DTDs or entities referenced by
         // the file.
         doc1.XmlResolver = null;
         // The path depends on the process's current working directory, not the executable's
         // folder. FileMode.Open throws if the file is missing, and nothing here catches that, so
         // the exception reaches the button handler.
         string filename = Directory.GetCurrentDirectory() + "\\MXPBConfig.xml";
         using (FileStream fileStream = File.Open(filename, FileMode.Open))
         {
            doc1.Load(fileStream);
            _opConfig1 = doc1.DocumentElement;
         }
         
         // This rebuilds _doc2 from the template, so any node previously taken from _doc2 no
         // longer belongs to the live tree.
         copy_opConfig1to2();

         // The node must be looked up again after the copy, because a cached reference would point
         // into the discarded tree, and activation and device edits would modify XML that is never
         // saved.
         _tcpCamerasNode = FormMain.findTcpCamerasNode(_opConfig2);
         initTcpCameras();
      }

      /// <summary>
      /// Set _opConfig2 with text boxes
      /// and save _opConfig2 to the Smart Client options configuration
      /// </summary>
      private void saveConfiguration()
      {
         // Nothing is saved until a configuration has been loaded and the save-on-exit box is
         // ticked.
         if (_opConfig2 != null && checkBoxSaveChangesOnExit.Checked)
         {
            // Only TcpHost and TcpPort are refreshed from the text fields. The TcpCameras subtree
            // is already current because the list and check box handlers edit it in place.
            XmlNode x2Child = _opConfig2.FirstChild;

            for (; x2Child != null; x2Child = x2Child.NextSibling)
            {
               if (x2Child.Name.Equals("TcpHost"))
               {
                  x2Child.InnerText = textBoxMXPBHost_Text; 
               }
               else if (x2Child.Name.Equals("TcpPort"))
               {
                  x2Child.InnerText = textBoxMXPBPort_Text;
               }
            }

            try
            {
               if (_dbugMsgBox)
                  MessageBox.Show("_opConfig2.InnerXml before saving is: " + _opConfig2.InnerXml);
               
               // Save the MXPBSettingsDialogPane plugins options to the Smart Client profile.
               Configuration.Instance.SaveOptionsConfiguration(_MXPBButtonOptionsDialog, false, _opConfig2);
            }
            catch (Exception ex)
            {
               _xRelay.UpdateStatLine(1, "Error(lineCode:" + FOR_MXLIB._ernum + "): Save MXPBButtonOptions failure: " + ex.Message);
            }
         }
      }

      /// <summary>
      /// Searches only the direct children of the given node and returns the first TcpCameras
      /// element, or null when there is none. It does not recurse into deeper elements.
      /// </summary>
      public static XmlNode findTcpCamerasNode(XmlNode _opConfig2)
      {
         for (XmlNode x2Child = _opConfig2.FirstChild; x2Child != null; x2Child = x2Child.NextSibling)
         {
            if (x2Child.Name.Equals("TcpCameras"))
            {
               return x2Child;
            }
         }

         return null;
      }

      /// <summary>
      /// Move values from _opConfig1 to _opConfig2 using _doc2.  
      /// _opConfig2 is the configuration file.
      /// </summary>
      /// <returns>_opConfig2</returns>
      private XmlNode copy_opConfig1to2()
      {
         // These template values are the defaults, which stay in place whenever the loaded file
         // lacks a usable value for that element.
         string xml2Base =      "<MXPSidePanel>" +
                                     "  <TcpHost>localhost</TcpHost>" +
                                     "  <TcpPort>1233</TcpPort>" +
                                     "  <TcpCameras></TcpCameras>" +
                                 "</MXPSidePanel>";
         
         // LoadXml replaces the whole content of _doc2, so _opConfig2 always starts from these
         // three children.
         _doc2.LoadXml(xml2Base);
         _opConfig2 = _doc2.DocumentElement;

         // Values are copied only when usable. TcpHost must be non-empty, TcpPort must parse as an
         // Int32, and TcpCameras must have non-empty inner XML. For example,
         // <TcpPort>abc</TcpPort> fails TryParse and the template port is kept. Other element
         // names are ignored.
         XmlNode x1Child = _opConfig1.FirstChild;
         for (; x1Child != null; x1Child = x1Child.NextSibling)
         {
            if (x1Child.Name.Equals("TcpHost") && x1Child.InnerText.Length > 0)
            {
               setInnerXml(_opConfig2, "TcpHost", x1Child.InnerXml);
            }
            else if (x1Child.Name.Equals("TcpPort") && x1Child.InnerText.Length > 0)
            {
               int smTester = -1;
               if (Int32.TryParse(x1Child.InnerText, out smTester))
               {
                  setInnerXml(_opConfig2, "TcpPort", x1Child.InnerXml);
               }
            }
            else if (x1Child.Name.Equals("TcpCameras") && x1Child.InnerXml.Length > 0)
            {
               setInnerXml(_opConfig2, "TcpCameras", x1Child.InnerXml);
            }
         }

         if (_opConfig1 != null && _dbugMsgBox)
         {
            MessageBox.Show("_opConfig1.InnerXml is: " + _opConfig1.InnerXml);  
         }

         if (_dbugMsgBox)
         {
            MessageBox.Show("_opConfig2.InnerXml is: " + _opConfig2.InnerXml);
         }

         return _opConfig2;
      }

      /// <summary>
      /// Read configration and populate active list from configration and populate 
      /// </summary>
      /// <param name="itemList"></param>
      /// <param name="optionsConfig"></param>
      public void initTcpCameras(List<VideoOS.Platform.Item> itemList, XmlNode optionsConfig)
      {
         // Leaves both lists intact, so names already listed are kept and only new names are
         // added.
         initTcpCameras(itemList, optionsConfig, false);
      }

      /// <summary>
      /// Classifies each item's name as active if optionsConfig has a matching TcpCamera element,
      /// and as available otherwise. The Contains checks stop duplicates when this runs more than
      /// once.
      /// </summary>
      public void initTcpCameras(List<VideoOS.Platform.Item> itemList, XmlNode optionsConfig, bool clearLists)
      {
         if (clearLists)
         {
            listBoxCamsActive.Items.Clear();
            listBoxCamsAvailable.Items.Clear();
         }

         bool open, close, admit;

         foreach (var item in itemList)
         {
            open = close = admit = true;
            if (isCamActive(item.Name, ref open, ref close, ref admit, optionsConfig))
            {
               if (!listBoxCamsActive.Items.Contains(item.Name))
               {
                  listBoxCamsActive.Items.Add(item.Name);
               }
            }
            else if (!listBoxCamsAvailable.Items.Contains(item.Name))
            {
               listBoxCamsAvailable.Items.Add(item.Name);
            }
         }
      }

      public  void initTcpCameras()
      {
         // Walks four levels of the platform item tree and classifies only the names at the fourth
         // level. Items at the upper three levels are never added to either list, and the lists
         // are not cleared first.
         List<VideoOS.Platform.Item> itemList = VideoOS.Platform.Configuration.Instance.GetItems();

         XmlNode optionsConfig = _opConfig2;

         List<VideoOS.Platform.Item> subs3, subs4, subs5;
         bool open, close, admit;
         foreach (var itemZ in itemList)
         {
            subs3 = itemZ.GetChildren();
            foreach (var item3 in subs3)
            {
               subs4 = item3.GetChildren();
               foreach (var item4 in subs4)
               {
                  subs5 = item4.GetChildren();
                  foreach (var item5 in subs5)
                  {
                     // The flags are reset for each item, but only the boolean result of
                     // isCamActive is used to choose a list.
                     open = close = admit = true;
                     if (isCamActive(item5.Name, ref open, ref close, ref admit, optionsConfig))
                     {
                        if (!listBoxCamsActive.Items.Contains(item5.Name))
                        {
                           listBoxCamsActive.Items.Add(item5.Name);
                        }
                     }
                     else if (!listBoxCamsAvailable.Items.Contains(item5.Name))
                     {
                        listBoxCamsAvailable.Items.Add(item5.Name);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Returns true when optionsConfig has a TcpCameras child holding a TcpCamera whose name
      /// attribute matches camName, ignoring case. The open, close and admit ref values are then
      /// taken from that element's Open, Close and Admit children. When no match is found it
      /// returns false and all three stay true.
      /// </summary>
      private bool isCamActive(string camName, ref bool open, ref bool close, ref bool admit, XmlNode optionsConfig)
      {
         //defaults
         open = true;
         close = true;
         admit = true;

         for (XmlNode oChild = optionsConfig.FirstChild; oChild != null; oChild = oChild.NextSibling)
         {
            if (oChild.Name.Equals("TcpCameras"))
            {
               for (XmlNode tcpCamX = oChild.FirstChild; tcpCamX != null; tcpCamX = tcpCamX.NextSibling)
               {
                  // The name attribute is read directly, so every TcpCamera element is expected to
                  // carry one.
                  if (tcpCamX.Name.Equals("TcpCamera") && tcpCamX.Attributes.GetNamedItem("name").Value.ToUpper().Equals(camName.ToUpper()))
                  {
                     //Found it, get the settings
                     for (XmlNode attribX = tcpCamX.FirstChild; attribX != null; attribX = attribX.NextSibling)
                     {
                       if (attribX.Name.Equals("Open"))
                       {
                          // string.Compare counts any text that sorts at or after "1" as true. For
                          // example, "1" and "2" give true, while "0" and an empty text give
                          // false.
                          open = string.Compare(attribX.InnerText, "1") >= 0;
                       }
                       else if (attribX.Name.Equals("Close"))
                       {
                          close = string.Compare(attribX.InnerText, "1") >= 0;
                       }
                       else if (attribX.Name.Equals("Admit"))
                       {
                          admit = string.Compare(attribX.InnerText, "1") >= 0;
                       }
                     }
                     // The first matching TcpCamera wins, and any later duplicates with the same
                     // name are never read.
                     return true;
                  }
               }
            }
         }

         return false;
      }

      /// <summary>
      /// Overwrite the innerXml of the named child of parentNode,
      /// or append a new child with that name and innerXml
      /// </summary>
      /// <param name="parentNode"></param>
      /// <param name="name"></param>
      /// <param name="innerXml"></param>
      private void setInnerXml(XmlNode parentNode, string name, string innerXml)
      {
         bool dbugTrue = false;
         XmlNode childX = parentNode.FirstChild;
         for (; childX != null; childX = childX.NextSibling)
         {
            // Names are matched case-insensitively, and only the first matching child is
            // overwritten. Its inner XML is replaced, not appended to.
            if (childX.Name.ToUpper().Equals(name.ToUpper()))
            {
               childX.InnerXml = innerXml;  //Overwrite value...
               if (dbugTrue)
               {
                  MessageBox.Show("Found child.");
               }

               return;
            }
         }


         try
         {
            // The new element is created by _doc2, so parentNode must belong to _doc2, or
            // AppendChild throws ArgumentException. Every failure is shown in a message box and
            // nothing is rethrown.
            XmlElement elem0 = _doc2.CreateElement(name);
            elem0.InnerXml = innerXml;
            parentNode.AppendChild(elem0);
         }
         catch (System.InvalidOperationException ex)
         {
            MessageBox.Show("Error(lineCode:" + FOR_MXLIB._ernum + "): Adding to configuration(InvalidOperationException): " + ex.Message);
         }
         catch (System.ArgumentException ex)
         {
            MessageBox.Show("Error(lineCode:" + FOR_MXLIB._ernum + "): Error adding to configuration(ArgumentException): " + ex.Message);
         }
         catch (Exception ex)
         {
            MessageBox.Show("Error(lineCode:" + FOR_MXLIB._ernum + "): Error adding to configuration: " + ex.Message);
         }

         if (dbugTrue)
         {
            MessageBox.Show("New child.");
         }
      }
      #endregion

      // ===================================================================================================
      // ============================================================ Configuration listBox Start
      #region Configuration listBox
      private void buttonActivate_Click(object sender, EventArgs e)
      {
         // errId records how far the loop got, so the error message can tell which step failed.
         string errId = "0";

         // With no configuration loaded there is no TcpCameras node to add to, so the click does
         // nothing.
         if (_tcpCamerasNode == null)
         {
            return;
         }

         try
         {
            // The loop walks the selected indices from last to first, so RemoveAt does not shift
            // items that are still to be processed. For example, with indices 1 and 3 selected, 3
            // is removed first and 1 still points to the right item.
            for (int i = listBoxCamsAvailable.SelectedIndices.Count - 1; i >= 0; i--)
            {
               errId = "1";
               int idx = listBoxCamsAvailable.SelectedIndices[i];
               errId = "2";
               string camName = listBoxCamsAvailable.Items[idx].ToString();
               errId = "3";
               // The XML node is added before the name moves between lists, so the active list and
               // the TcpCameras subtree stay in step.
               addCameraNodeWithoutDevices(camName);
               listBoxCamsActive.Items.Add(camName);
               errId = "4";
               listBoxCamsAvailable.Items.RemoveAt(idx);
               errId = "5";
            }

            errId = "10";
            // The check boxes are set with their handlers suppressed, because these settings are
            // display defaults and should not be written to a device node.
            _ignoreCheckBoxChange = true;
            checkBoxAdmit.Checked = true;
            errId = "10.1";
            checkBoxOpen.Checked = true;
            errId = "11";
            checkBoxClose.Checked = true;
            errId = "12";
            checkBoxNormal.Checked = true;
            errId = "13";
            _ignoreCheckBoxChange = false;
         }
         catch (Exception ex)
         {
            MessageBox.Show("Error(lineCode:" + FOR_MXLIB._ernum + "): buttonActivate Error(" + errId + "): " + ex.Message);   
         }
      }

      /// <summary>
      /// Appends an empty TcpCamera element with the given name. It does not check for an existing
      /// camera of the same name, and it needs _tcpCamerasNode to be set.
      /// </summary>
      private void addCameraNodeWithoutDevices(string cameraName)
      {
         string tagName = "TcpCamera";
         XmlElement elem0 = _doc2.CreateElement(tagName);

         elem0.SetAttribute("name", cameraName);
         elem0.InnerXml = "";

         _tcpCamerasNode.AppendChild(elem0);
      }

      private void buttonDeActivate_Click(object sender, EventArgs e)
      {
         // Works in reverse index order for the same reason as activation. Removing the camera
         // node also discards every device configured under it.
         for (int i = listBoxCamsActive.SelectedIndices.Count - 1; i >= 0; i--)
         {
            int idx = listBoxCamsActive.SelectedIndices[i];
            string camName = listBoxCamsActive.Items[idx].ToString();
            removeCameraNodeAndDevices(camName);
            listBoxCamsAvailable.Items.Add(camName);
            listBoxCamsActive.Items.RemoveAt(idx);
         }
      }

      private void removeCameraNodeAndDevices(string cameraName)
      {
         // Only the first camera whose name matches, ignoring case, is removed. A null
         // _tcpCamerasNode throws here.
         for (XmlNode cam = _tcpCamerasNode.FirstChild; cam != null; cam = cam.NextSibling)
         {
            if (cam.Attributes.GetNamedItem("name").Value.ToUpper().Equals(cameraName.ToUpper()))
            {
               _tcpCamerasNode.RemoveChild(cam);
               break;
            }
         }
      }


      private void listBoxCamsActive_SelectedIndexChanged(object sender, EventArgs e)
      {
         // The device list is rebuilt only when exactly one camera is selected. The list shows the
         // name attribute of the first device and each of its siblings.
         if (listBoxCamsActive.SelectedIndices.Count == 1)
         {
            XmlNode dummy = null;
            XmlNode dev = getSelectedDeviceNode(_findDevice_JustFirst, ref dummy);

            listBoxDeviceNames.Items.Clear();
            if (dev != null)
            {
               for (; dev != null; dev = dev.NextSibling)
               {
                  listBoxDeviceNames.Items.Add(dev.Attributes.GetNamedItem("name").Value);
               }
            }
            else
            {
               if (_dbugMsgBox) MessageBox.Show("Message(004): listBoxCamsActive_SelectedIndexChanged(dev == null)");
            }
         }

         // Until a device is chosen the flag boxes are cleared and disabled. setDevOptionControls
         // turns them back on when a device is selected.
         _ignoreCheckBoxChange = true;//Prevent error on name only
         checkBoxAdmit.Checked = false;
         checkBoxOpen.Checked = false;
         checkBoxClose.Checked = false;
         checkBoxNormal.Checked = false;
         _ignoreCheckBoxChange = false;

         checkBoxAdmit.Enabled = false;
         checkBoxOpen.Enabled = false;
         checkBoxClose.Enabled = false;
         checkBoxNormal.Enabled = false;
      }

      /// <summary>
      /// Find the device node of the selected active camera
      /// </summary>
      /// <param name="findSelectedDevice">false returns the first device node, true returns the device selected in the device list</param>
      /// <param name="camFound">val == null,    TcpCamera value parent node is null, 
      ///                         val != null,    TcpCamera value parent node that contain the device node</param>
      /// <returns>The device node, or null if not found</returns>
      private XmlNode getSelectedDeviceNode(bool findSelectedDevice, ref XmlNode camFound)
      {
         // Finds the active camera's element by the list's selected text, ignoring case, and
         // stores it in camFound. With findSelectedDevice false it returns the camera's first
         // child, which may be null. With it true it returns the child whose name attribute
         // matches the selected device text, or null.
         camFound = null;  //Assume failure, so no camFound node
         // This returns early only when the camera selection is not exactly one and a device after
         // the first is selected. In every other case the lookup goes ahead.
         if (listBoxCamsActive.SelectedIndices.Count != 1 && listBoxDeviceNames.SelectedIndex > 0)
         {
            MessageBox.Show("Please select one active camera, or add a device.");
            return null;
         }

         string camName = listBoxCamsActive.Text;
         for (XmlNode cam = _tcpCamerasNode.FirstChild; cam != null; cam = cam.NextSibling)
         {
            if (cam.Attributes.GetNamedItem("name").Value.ToUpper().Equals(camName.ToUpper()))
            {
               camFound = cam;
               XmlNode dev = cam.FirstChild;
               if (findSelectedDevice == false) return dev;    //Passed all conditions, return the node with device configuration
               if (dev == null && _dbugMsgBox) MessageBox.Show("Message(001): (dev == null) b4 the loop");
               while (dev != null)
               {
                  if (dev.Attributes.GetNamedItem("name").Value.ToUpper().Equals(listBoxDeviceNames.Text.ToUpper()))
                  {
                     return dev;
                  }
                  dev = dev.NextSibling;
               }
               break;
            }
         }

         return null;
      }

      /// <summary>
      /// MultiSimple lets several cameras be activated or deactivated at once. Device editing still
      /// requires exactly one selection.
      /// </summary>
      private void checkBoxMulti_CheckedChanged(object sender, EventArgs e)
      {
         if (checkBoxMulti.Checked == true)
         {
            listBoxCamsActive.SelectionMode = SelectionMode.MultiSimple;
         }
         else
         {
            listBoxCamsActive.SelectionMode = SelectionMode.One;
         }
      }

      private void buttonDeviceAdd_Click(object sender, EventArgs e)
      {
         // The count before the add is the index the new name takes when it is appended, and it is
         // used to select that name at the end.
         int preAddCount = listBoxDeviceNames.Items.Count;

         // An empty name sorts before "!", so the click is ignored without a message.
         if (textBoxDeviceToAdd_Text.CompareTo("!") < 0)    //Must enter a name
         {
            return;
         }

         if (listBoxCamsActive.SelectedIndices.Count != 1 || listBoxCamsActive.SelectedIndex < 0)
         {
            MessageBox.Show("Please select one active camera.");
            return;
         }

         // Duplicates are checked case-insensitively against the displayed device list only.
         foreach (string dev in listBoxDeviceNames.Items)
         {
            if (dev.ToUpper().Equals(textBoxDeviceToAdd_Text.ToUpper()))
            {
               MessageBox.Show("Device already in list.", "Re-enter device name");
               return;
            }
         }

         listBoxDeviceNames.Items.Add(textBoxDeviceToAdd_Text);

         // The boxes are cleared before the XML is built, so the four flag elements of a new
         // device are created as "0".
         _ignoreCheckBoxChange = true;    //Prevent recursive call here...
         checkBoxAdmit.Checked = false;   //Set to not checked
         checkBoxOpen.Checked = false;
         checkBoxClose.Checked = false;
         checkBoxNormal.Checked = false;
         _ignoreCheckBoxChange = false;
         
         string camName = listBoxCamsActive.Text;
         for (XmlNode cam = _tcpCamerasNode.FirstChild; cam != null; cam = cam.NextSibling)
         {
            if (cam.Attributes.GetNamedItem("name").Value.ToUpper().Equals(camName.ToUpper()))
            {
               // ensureChildNodeExists keeps any flag child that already exists and only adds
               // missing ones with the given default.
               XmlNode dev = ensureDeviceExists(cam, textBoxDeviceToAdd_Text);

               ensureChildNodeExists(dev, "admitable", (checkBoxAdmit.Checked ? "1" : "0"));
               ensureChildNodeExists(dev, "openable", (checkBoxOpen.Checked ? "1" : "0"));
               ensureChildNodeExists(dev, "closeable", (checkBoxClose.Checked ? "1" : "0"));
               ensureChildNodeExists(dev, "normable", (checkBoxNormal.Checked ? "1" : "0"));
               break;
            }
         }

         // Setting SelectedIndex raises listBoxDeviceNames_SelectedIndexChanged, which loads the
         // new device's flags back into the check boxes.
         listBoxDeviceNames.SelectedIndex = preAddCount;
      }

      /// <summary>
      /// Appends a device element named dvcName to the camera node when the loop returns nothing.
      /// The returned node is the one the caller fills with flag children.
      /// </summary>
      private XmlNode ensureDeviceExists(XmlNode camNode, string dvcName)
      {
         if (_dbugMsgBox)
            MessageBox.Show("ensureDeviceExists(camNode.InnerXml) is " + camNode.InnerXml.ToString());

         for (XmlNode devX = camNode.FirstChild; devX != null; devX = devX.NextSibling)
         {
            if (devX.Attributes.GetNamedItem("name").Equals(dvcName))
            {
               return devX;
            }
         }

         XmlElement elem0 = _doc2.CreateElement("device");
         elem0.SetAttribute("name", dvcName);
         elem0.InnerText = "";

         return camNode.AppendChild(elem0);	//this will add a last child
      }

      /// <summary>
      /// Returns the first child whose name matches childName exactly, including case, leaving its
      /// value unchanged. Otherwise it appends a new child set to defaultValue.
      /// </summary>
      private XmlNode ensureChildNodeExists(XmlNode parentNode, string childName, string defaultValue)
      {
         if (_dbugMsgBox)
            MessageBox.Show("ensureChildNodeExists(parentNode.InnerXml) is " + parentNode.InnerXml.ToString());

         for (XmlNode childX = parentNode.FirstChild; childX != null; childX = childX.NextSibling)
         {
            if (childX.Name.Equals(childName))
            {
               return childX;
            }
         }

         XmlElement elem0 = _doc2.CreateElement(childName);
         elem0.InnerText = defaultValue;

         return parentNode.AppendChild(elem0);	//this will add a last child
      }

      private void buttonDevCopy_Click(object sender, EventArgs e)
      {
         if (listBoxDeviceNames.SelectedIndex >= 0)
         {
            textBoxDeviceToAdd_Text = listBoxDeviceNames.SelectedItem.ToString();
         }
      }

      private void buttonDevSample_Click(object sender, EventArgs e)
      {
         // Fills the device-name field with the stored sample text so it can be edited and added.
         textBoxDeviceToAdd_Text = sample;
      }

      private void buttonDeviceRemove_Click(object sender, EventArgs e)
      {
         // Removing a device needs exactly one active camera, because the device is looked up
         // under that camera's element.
         if (listBoxCamsActive.SelectedIndices.Count != 1)
         {
            MessageBox.Show("Please select one active camera.");
            return;
         }

         string camName = listBoxCamsActive.Text;
         XmlNode dummy = null;
         // dummy receives the camera element, which is the parent the device node is removed from.
         XmlNode dev = getSelectedDeviceNode(_findDevice_Selected, ref dummy);

         //Remove from list of devices
         if (dummy != null && dev != null)
         {
            dummy.RemoveChild(dev);

            listBoxDeviceNames.Items.RemoveAt(listBoxDeviceNames.SelectedIndex);

            // When devices remain and _powerDeletableDevices is set, the first device is selected.
            // Its selection event then refreshes the check boxes, so they are not cleared here.
            if (_powerDeletableDevices && listBoxDeviceNames.Items.Count > 0)
            {
               listBoxDeviceNames.SelectedIndex = 0;
               return;
            }
            // Clearing the selection leaves no device to edit, so the boxes are blanked with the
            // handlers suppressed.
            listBoxDeviceNames.SelectedIndex = -1;

            _ignoreCheckBoxChange = true;    //Prevent recursive call here...
            checkBoxAdmit.Checked = false;   //Set to not checked
            checkBoxOpen.Checked = false;
            checkBoxClose.Checked = false;
            checkBoxNormal.Checked = false;
            _ignoreCheckBoxChange = false;
         }
      }

      private void checkBoxAdmit_CheckedChanged(object sender, EventArgs e)
      {
         // A flag is written only when one device is selected and the change did not come from
         // code that raised _ignoreCheckBoxChange.
         if (listBoxDeviceNames.SelectedIndices.Count == 1 && !_ignoreCheckBoxChange)
         {
            checkBoxToConfig(featureTagName:"admitable", value:checkBoxAdmit.Checked);
         }
      }

      private void checkBoxOpen_CheckedChanged(object sender, EventArgs e)
      {
         if (listBoxDeviceNames.SelectedIndices.Count == 1 && !_ignoreCheckBoxChange)
         {
            checkBoxToConfig(featureTagName:"openable", value:checkBoxOpen.Checked);
         }
      }

      private void checkBoxClose_CheckedChanged(object sender, EventArgs e)
      {
         if (listBoxDeviceNames.SelectedIndices.Count == 1 && !_ignoreCheckBoxChange)
         {
            checkBoxToConfig(featureTagName:"closeable", value:checkBoxClose.Checked);
         }
      }

      private void checkBoxNormal_CheckedChanged(object sender, EventArgs e)
      {
         if (listBoxDeviceNames.SelectedIndices.Count == 1 && !_ignoreCheckBoxChange)
         {
            checkBoxToConfig(featureTagName: "normable", value: checkBoxNormal.Checked);
         }

      }

      /// <summary>
      /// Writes the flag as "1" or "0" into the selected device's child named featureTagName.
      /// setInnerXml overwrites an existing child, ignoring case, or appends a new one.
      /// </summary>
      private void checkBoxToConfig(string featureTagName, bool value)
      {
         XmlNode dummy = null;
         XmlNode dev = getSelectedDeviceNode(_findDevice_Selected, ref dummy);
         if (dev == null)
         {
            MessageBox.Show("Message(003): (dev == null) checkBoxToConfig()");
            return;
         }
         setInnerXml(dev, featureTagName, (value == true ? "1" : "0"));
      }

      private void listBoxDeviceNames_SelectedIndexChanged(object sender, EventArgs e)
      {
         XmlNode dummy = null;
         XmlNode dev = getSelectedDeviceNode(_findDevice_Selected, ref dummy);

         // A cleared selection (index -1) finds no node and is silent. A message appears only when
         // a selected name has no matching element.
         if (dev == null)
         {
            if (listBoxDeviceNames.SelectedIndex >= 0)
            {
               MessageBox.Show("Message(002): (dev == null) b4 setDevOptionControls(dev)");
            }
         }
         else
         {
            setDevOptionControls(dev);
         }
      }

      private void setDevOptionControls(XmlNode dev)
      {
         // Enables the four boxes, then sets each one from the device's flag children. Any text
         // other than "0" counts as checked, so "1" and "yes" both tick the box. Flags without a
         // child element stay unchecked.
         if (dev == null) return;

         checkBoxAdmit.Enabled = true;
         checkBoxOpen.Enabled = true;
         checkBoxClose.Enabled = true;
         checkBoxNormal.Enabled = true;

         // The boxes are cleared with the handlers suppressed so values from the previous device
         // are not written into this one.
         _ignoreCheckBoxChange = true;    //Prevent recursive call here...
         checkBoxAdmit.Checked = false;   //Set to not checked
         checkBoxOpen.Checked = false;
         checkBoxClose.Checked = false;
         checkBoxNormal.Checked = false;
         _ignoreCheckBoxChange = false;
         
         // These assignments run with suppression off, so each box that changes to checked raises
         // its handler. The handler writes the value back through checkBoxToConfig as "1".
         for (XmlNode child = dev.FirstChild; child != null; child = child.NextSibling)
         {
            if (child.Name.ToLower().Equals("admitable"))
            {
               checkBoxAdmit.Checked = !child.InnerText.Equals("0");
            }
            else if (child.Name.ToLower().Equals("openable"))
            {
               checkBoxOpen.Checked = !child.InnerText.Equals("0");
            }
            else if (child.Name.ToLower().Equals("closeable"))
            {
               checkBoxClose.Checked = !child.InnerText.Equals("0");
            }
            else if (child.Name.ToLower().Equals("normable"))
            {
               checkBoxNormal.Checked = !child.InnerText.Equals("0");
            }
         }
      }

      #endregion
      #region Format Configuration
      private void buttonFormatConfig_Click(object sender, EventArgs e)
      {
         bool delete = false;
         if (delete)
         {
            XmlDocument doc1 = new XmlDocument();

            string filename = Directory.GetCurrentDirectory() + "\\MXPBConfig.xml";
            using (FileStream fileStream = File.Open(filename, FileMode.Open))
            {
               doc1.Load(fileStream);
               buttonExportConfigToFile(doc1.DocumentElement);
            }
         }
      }

      private void buttonExportConfigToFile(XmlNode docNode)
      {
      }
      #endregion
      #region Set Log TextBox Font

      /// <summary>
      /// Applies the saved log font only when one is stored. The foreground and background colours
      /// are always applied.
      /// </summary>
      private void setLogTextBoxFromSettings()
      {
         if (Properties.Settings.Default.logFileFont != null)
         {
            textBoxLog.Font = Properties.Settings.Default.logFileFont;
         }

         Color fColor = Properties.Settings.Default.logForeColor;
         textBoxLog.ForeColor = Properties.Settings.Default.logForeColor;
         Color bColor = Properties.Settings.Default.logBackColor;
         textBoxLog.BackColor = Properties.Settings.Default.logBackColor;
      }

      private void labelFontLink_Click(object sender, EventArgs e)
      {
         FontDialog fDialog = new FontDialog();
         fDialog.ShowColor = true;
         fDialog.Font = textBoxLog.Font;
         fDialog.Color = textBoxLog.ForeColor;
         if (fDialog.ShowDialog(_this) != DialogResult.Cancel)
         {
            textBoxLog.Font = fDialog.Font;
            textBoxLog.ForeColor = fDialog.Color;
            Properties.Settings.Default.logFileFont = fDialog.Font;
            Properties.Settings.Default.logForeColor = fDialog.Color;
            Properties.Settings.Default.Save();
            // DoEvents lets the text box repaint in the new font before the background-colour
            // question is shown.
            Application.DoEvents();
         }

         // The background colour is asked for separately, and even when the font dialog was
         // cancelled. It is saved only when its dialog is confirmed.
         if (MessageBox.Show("Change background color?", "Log Text BackColor", MessageBoxButtons.YesNo) == DialogResult.Yes)
         {
            ColorDialog colorDialog = new ColorDialog();
            colorDialog.Color = textBoxLog.BackColor;
            if (colorDialog.ShowDialog(_this) != DialogResult.Cancel)
            {
               textBoxLog.BackColor = colorDialog.Color;
               Properties.Settings.Default.logBackColor = colorDialog.Color;
               Properties.Settings.Default.Save();
            }
         }

      }
      #endregion
      #region Set Auto Creation Method
      
      private void radioButtonGenSmart_CheckedChanged(object sender, EventArgs e)
      {
         // Ignored until the application is ready. After that, the alarm keywords box is enabled
         // only while smart generation is selected.
         if (_apReady)
         {
            textBoxAlarmKeywords.Enabled = radioButtonGenSmart_Checked;
         }
      }
      
      private void radioButtonGenPassThrw_CheckedChanged(object sender, EventArgs e)
      {
      }
      #endregion
      #region URL handling in About

      private void linkLabelElroTorSite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // Opens the About form's site URL through the shell when it supplies one, and otherwise a
         // built-in default. The e-mail handler below follows the same pattern.
         if (_About.linkLabelAboutSite_Url() != null)
            Process.Start(_About.linkLabelAboutSite_Url());
         else
            Process.Start("http://www.vendor.example/");
      }

      private void linkLabelElroTorEmail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         if (_About.linkLabelAboutEmail_Url() != null)
            Process.Start(_About.linkLabelAboutEmail_Url());
         else
            Process.Start("mailto:sales@vendor.example");
      }
      #endregion

      #region AND License Agreement
      private void linkLabelLicenseView_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         // Opens the license file named in Program._apTchLicenseFile with the shared notepad
         // helper.
         string licFileName = Program._apTchLicenseFile;
         SharedFiles.myTools.notepad(licFileName);
      }
      #endregion
      #region Read Access Controsystems Mode and InitializeAppManually

      private void comboBoxAppMode_SelectedIndexChanged(object sender, EventArgs e)
      {
         // Changes made while the form is still being set up do not trigger the mode switch.
         if (!_apReady)
         {
            return;
         }

         // Reverting the combo box after a cancel raises this event again. The flag swallows
         // exactly that one re-entry so the dialog does not reappear.
         if (_allowOneChange)
         {
            _allowOneChange = false;
            return;
         }

         // Mode index 2 passes false to the question dialog, and every other mode passes true.
         bool accessAllowed = comboBxAppMode_SelectedIndex != 2 ? true : false;
         NewAppModeQuestion questionDlg = new NewAppModeQuestion(_allowSave:accessAllowed);

         if (questionDlg.ShowDialog(_this) == DialogResult.Cancel)
         {
            // On cancel the previous index is restored and the mode is left unchanged.
            comboBxAppMode_SelectedIndex = current_comboBxAppMode_Idx;
            _allowOneChange = true;
            return;
         }

         // The flag stays false while the settings are saved, and is set back to true only after
         // the new index has been recorded.
         saveIniWithTrue_AppMode_Idx = false;
         buttonSettingsSave_Click(null, null);
         buttonSettingsSaveAcm.Enabled = false;
         iniFileMX._appMode = comboBxAppMode_SelectedIndex;

#region Update local reader selection from query return

         if (questionDlg._useRecomendedReader)
         {
            // The recommended reader depends on the mode and on FOR_MXLIB.isACM(40019). For modes
            // 1 or 3 it is index 0 when isACM is true and index 2 otherwise. Every other mode gets
            // index 1.
            if (FOR_MXLIB.isACM(40019))
            {
               comboBoxLocalReader.SelectedIndex = comboBxAppMode_SelectedIndex == 1 || comboBxAppMode_SelectedIndex == 3 ? 0 : 1;
            }
            else
            {
               comboBoxLocalReader.SelectedIndex = comboBxAppMode_SelectedIndex == 1 || comboBxAppMode_SelectedIndex == 3 ? 2 : 1;
            }
         }

#endregion
         current_comboBxAppMode_Idx = comboBxAppMode_SelectedIndex;
         saveIniWithTrue_AppMode_Idx = true;

         // The new mode takes effect only after a restart, so the application exits once it has
         // been recorded.
         Application.Exit();
      }

      #endregion
      #region Adding icon to the system tray

      private void FormMain_Resize(object sender, EventArgs e)
      {
         // Minimising with the hide option ticked moves the app to the tray and enables the first
         // context-menu item. Any other state reverses all three settings.
         if(WindowState == FormWindowState.Minimized && chkBxHideMinimized.Checked == true)
         {
            this.ShowInTaskbar = false;
            nIconMELRAVIA.Visible = true;
            contextMenuStrip1.Items[0].Enabled = true;
         }
         else
         {
            this.ShowInTaskbar = true;
            nIconMELRAVIA.Visible = false;
            contextMenuStrip1.Items[0].Enabled = false;
         }
      }

      private void restoreToolStripMenuItem_Click(object sender, EventArgs e)
      {
         // Returning to Normal raises Resize again, which shows the taskbar button and hides the
         // tray icon.
         WindowState = FormWindowState.Normal;
      }
      private void exitToolStripMenuItem_Click(object sender, EventArgs e)
      {
         Application.Exit();
      }

      #endregion

      #region Save app move or resize

      private void FormMain_Move(object sender, EventArgs e)
      {
         // During an early exit the window placement is not saved.
         if (Program._appExitEarly)
         {
            return;
         }
         
         // Minimised placement is skipped so the stored position always comes from a visible
         // window.
         if (this.WindowState != FormWindowState.Minimized)
         {
            saveAppSizeAndPosition();
         }
      }

      private void FormMain_ResizeEnd(object sender, EventArgs e)
      {
         if (this.WindowState != FormWindowState.Minimized)
         {
            // The location and size are copied into the form's fields before saving, so the save
            // uses the size reached when the user finished dragging.
            _X = ((Form)sender).Location.X;
            _Y = ((Form)sender).Location.Y;

            _W = ((Form)sender).Size.Width;
            _H = ((Form)sender).Size.Height;

            saveAppSizeAndPosition();
         }
      }

      #endregion

      #region Process the selected DataGridViewRow

      private void OnCellClick(object sender, DataGridViewCellMouseEventArgs e)
      {
         // A cell click and entering a row both go through the same routine, so either one selects
         // the row.
         dataGridViewAlarmRowEnter(e.RowIndex);
      }

      private void dataGridViewAlarm_RowEnter(object sender, DataGridViewCellEventArgs e)
      {
         dataGridViewAlarmRowEnter(e.RowIndex);
      }

      private void dataGridViewAlarmRowEnter(int e_RowIndex)
      {
         // Header clicks report RowIndex -1, and indexes outside the row count also clear the
         // selection rather than throw. When a valid row is chosen and auto history is ticked, its
         // history is fetched at once.
         if (e_RowIndex >= 0 && e_RowIndex < dataGridViewAlarm.Rows.Count)
         {
            _selectedRow = dataGridViewAlarm.Rows[e_RowIndex];
            if (checkBoxAutoHistory.Checked)
            {
               buttonGetAlarmHistory_Click(null, null);
            }
         }
         else
         {
            _selectedRow = null;
         }

         // The Completed and In-progress buttons are usable only while a row is selected.
         buttonCompleted.Enabled = _selectedRow != null;
         buttonInprogress.Enabled = _selectedRow != null;
      }

      #endregion

   }
}
