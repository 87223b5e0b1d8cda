using System;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Net.Sockets;
using System.Windows.Forms;

using VideoOS.Platform.Data;
using VideoOS.Platform.UI;
using VideoOS.Platform;
using VideoOS.Platform.Util;


namespace MXPBridge
{
    /// <summary>
    /// Summary description for MessageBoxC: message box form; the static Show and Edit methods do not display it
    /// </summary>
    public class MessageBoxCP : System.Windows.Forms.Form
    {
        #region Public Constant
        #endregion

        #region Internal Constants
        #endregion

        #region Private Constants
        /// <summary>
        /// _MINTXTBOXWIDTH and _MINTXTBOXHEIGHT are the sizes the shorter Edit overloads pass on as
        /// defaults.
        /// </summary>
        private const int _ADD2TXTBOXWIDTH = 40;
        private const int _ADD2TXTBOXHEIGHT = 87;
        private const int _ADD2TXTBOXLINEHEIGHT = 1;

        private const int _MINTXTBOXWIDTH = 155;
        private const int _MINTXTBOXHEIGHT = 25;
        #endregion

        #region Public Delegates
        #endregion

        #region Internal Delegates
        #endregion

        #region Private Delegates
        #endregion

        #region Public Enums
        #endregion

        #region Internal Enums
        #endregion

        #region Private Enums
        #endregion

        #region Public Events
        #endregion

        #region Internal Events
        #endregion

        #region Private Events
        #endregion

        #region Public Properties
        #endregion

        #region Properties Properties
        #endregion

        #region Private Properties
        #endregion

        #region Public Fields

        public static bool wasCalled;

        /// <summary>
        /// When this is set, Show(text, caption) writes "[caption]: text" to the relay's status
        /// output at level 1 instead of showing anything.
        /// </summary>
        public static XRelay _XRelay;

        #endregion

        #region Internal Fields
        #endregion

        #region Private Fields
        #endregion

        #region gui fields
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBoxMain;
        private System.Windows.Forms.Button buttonOkay;
        private System.Windows.Forms.Button buttonCancel;
        #endregion

        #region Public Constructors
        #endregion

        #region Internal Constructors
        #endregion

        #region Private Constructors
        public MessageBoxCP()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods
        #endregion

        #region Internal Methods
        #endregion

        #region Private Methods
        private void MessageBoxCP_Load(object sender, EventArgs e)
        {
        }

        #region methods for the associated class
        #region public static methods
        /// <summary>Writes the message to the status output when a relay is set, otherwise calls Show(text, caption, false).</summary>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        /// <returns><see cref="DialogResult"/> - Cancel.</returns>
        public static DialogResult Show(string text, string caption)
        {
            // Both branches return Cancel, so a caller must never read Cancel as the user's
            // choice.
            if (_XRelay != null)
            {
                _XRelay.UpdateStatLine(1, "[" + caption + "]: " + text);
                return DialogResult.Cancel;
            }
            else
            {
                bool showCancelButton = false;
                return Show(text, caption, showCancelButton);
            }
        }
        
        /// <summary>Shows nothing; kept for callers that ask for a Cancel button.</summary>
        /// <param name="text">The text.</param>
        /// <param name="caption">The caption.</param>
        /// <param name="showCancelButton">if set to <c>true</c> [show cancel button].</param>
        /// <returns>
        ///   <see cref="DialogResult" /> - Cancel.
        /// </returns>
        public static DialogResult Show(string text, string caption, bool showCancelButton)
        {
            return DialogResult.Cancel;
        }

        /// <summary>Edits the message box with parent's width and diagnostics.</summary>
        /// <param name="text">The text to Edit.</param>
        /// <param name="caption">The Caption.</param>
        /// <param name="parentLocation"><see cref="Point"/>.</param>
        /// <param name="parentSize"><see cref="Size"/>.</param>
        /// <returns>Marker string telling that editing is disabled.</returns>
        public static string Edit(string text, string caption, Point parentLocation, Size parentSize)
        {
            // Every Edit overload ends in the eight-argument one. That one always returns
            // "MsgBoxCP_Edit_DISABLED", so callers must not treat its result as edited text.
            return Edit(text, caption, _MINTXTBOXWIDTH, _MINTXTBOXHEIGHT, parentLocation, parentSize);
        }
        /// <summary>Edits the message box with parent's width and diagnostics.</summary>
        /// <param name="text">The text to Edit.</param>
        /// <param name="caption">The Caption.</param>
        /// <param name="minTxtBoxWidth">Minimum Text Box Width</param>
        /// <param name="minTxtBoxHeight">Minimum Text Box Height</param>
        /// <param name="parentLocation"><see cref="Point"/>.</param>
        /// <param name="parentSize"><see cref="Size"/>.</param>
        /// <returns>Marker string telling that editing is disabled.</returns>
        public static string Edit(string text, string caption, int minTxtBoxWidth, int minTxtBoxHeight, Point parentLocation, Size parentSize)
        {
            return Edit(text, caption, minTxtBoxWidth, minTxtBoxHeight, parentLocation.X, parentLocation.Y, parentSize.Width, parentSize.Height);
        }

        /// <summary>Edits with default sizes and a default parent window position.</summary>
        /// <param name="text">The text to Edit.</param>
        /// <param name="caption">The Caption.</param>
        /// <returns>Marker string telling that editing is disabled.</returns>
        public static string Edit(string text, string caption)
        {
            // With no parent given, the parent is taken as 400 x 400 at (200, 200).
            return Edit(text, caption, MessageBoxCP._MINTXTBOXWIDTH, MessageBoxCP._MINTXTBOXHEIGHT, 200, 200, 400, 400);
        }

        /// <summary>Edits the message box with explicit parent's X, Y, width and height.</summary>
        /// <param name="text">The text to Edit.</param>
        /// <param name="caption">The Caption.</param>
        /// <param name="parentX">X value on parention window.</param>
        /// <param name="parentY">Y value on parention window.</param> 
        /// <param name="parentW">Width value on parention window.</param>
        /// <param name="parentH">Height value on parention window.</param>
        /// <returns>Marker string telling that editing is disabled.</returns>
        public static string Edit(string text, string caption, int parentX, int parentY, int parentW, int parentH)
        {
            return Edit(text, caption, MessageBoxCP._MINTXTBOXWIDTH, MessageBoxCP._MINTXTBOXHEIGHT, parentX, parentY, parentW, parentH);
        }

        /// <summary>Edits the message box with explicit parent's X, Y, width and height.</summary>
        /// <param name="text">The text to Edit.</param>
        /// <param name="caption">The Caption.</param>
        /// <param name="minTxtBoxWidth">Minimum Text Box Width</param>
        /// <param name="minTxtBoxHeight">Minimum Text Box Height</param>
        /// <param name="parentX">X value on parention window.</param>
        /// <param name="parentY">Y value on parention window.</param> 
        /// <param name="parentW">Width value on parention window.</param>
        /// <param name="parentH">Height value on parention window.</param>
        /// <returns>Marker string telling that editing is disabled.</returns>
        public static string Edit(string text, string caption, int minTxtBoxWidth, int minTxtBoxHeight, int parentX, int parentY, int parentW, int parentH)
        {
            return "MsgBoxCP_Edit_DISABLED";
        }

        public static string getTextLine(int linNo, string text, string endOfLine)
        {
            string returnValue = null;
            if (text != null)
            {
                Int32 iLoc = 0;
                Int32 itmp = -1;
                for (Int32 i = 1; i <= linNo; i++)
                {
                    if (i == linNo)
                    {
                        // itmp is counted from iLoc, so it is the line's length, not an absolute
                        // index.
                        if (text.Length > iLoc && (itmp = text.Substring(iLoc).IndexOf(endOfLine)) >= 0)
                        {
                            returnValue = text.Substring(iLoc, itmp);
                        }
                        else if (text.Length > iLoc)
                        {
                            returnValue = text.Substring(iLoc);
                        }
                        else
                        {
                            returnValue = null;
                        }
                    }
                    else
                    {
                        if (text.Length <= iLoc)
                        {
                            // The text ran out before line linNo, so the result stays null.
                            break;
                        }
                        else if ((itmp = text.Substring(iLoc).IndexOf(endOfLine)) < 0)
                        {
                            break;
                        }
                        else
                        {
                            // Moves past the whole terminator, so endings of more than one
                            // character such as "\r\n" work.
                            iLoc += (itmp + endOfLine.Length);
                        }
                    }
                }
            }
            return returnValue;
        }
        #endregion

        #region Private instance methods
        private void buttonOkay_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }
        #endregion

        #region  system generated code
        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.textBoxMain = new System.Windows.Forms.TextBox();
            this.buttonOkay = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // textBoxMain
            // 
            this.textBoxMain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.textBoxMain.Location = new System.Drawing.Point(12, 12);
            this.textBoxMain.Multiline = true;
            this.textBoxMain.Name = "textBoxMain";
            this.textBoxMain.ReadOnly = true;
            this.textBoxMain.Size = new System.Drawing.Size(285, 51);
            this.textBoxMain.TabIndex = 0;
            // 
            // buttonOkay
            // 
            this.buttonOkay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOkay.Location = new System.Drawing.Point(141, 69);
            this.buttonOkay.Name = "buttonOkay";
            this.buttonOkay.Size = new System.Drawing.Size(75, 23);
            this.buttonOkay.TabIndex = 1;
            this.buttonOkay.Text = "Okay";
            this.buttonOkay.UseVisualStyleBackColor = true;
            this.buttonOkay.Click += new System.EventHandler(this.buttonOkay_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(222, 69);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // MessageBoxCP
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(309, 104);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOkay);
            this.Controls.Add(this.textBoxMain);
            this.Location = new System.Drawing.Point(500, 500);
            this.MaximumSize = new System.Drawing.Size(317, 131);
            this.Name = "MessageBoxCP";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "MessageBoxC";
            this.Load += new System.EventHandler(this.MessageBoxCP_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        #endregion
        #endregion

        #endregion
    }
}
