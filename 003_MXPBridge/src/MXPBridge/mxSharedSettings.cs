/*
 * Shows the shared option and service fields and a status label whose background marks when a
 * message is present: any non-empty text is shown on light steel blue, and empty text restores the
 * label's own color.
 */
using System;
using System.Drawing;
using System.Management;   // Need to add a reference
using System.Windows.Forms;

namespace MXPBridge
{
    public partial class mxSharedSettings : UserControl
    {
        /// <summary>
        /// Cleared on the first one-argument call, so the label's starting back color is captured
        /// only once.
        /// </summary>
        private bool needDefault_labelStatusMsg_BackColor = true;
        private Color _labelStatusMsg_Default = Color.Gray;
        private Color _labelStatusMsg_Differ = Color.LightSteelBlue;

        public mxSharedSettings()
        {
            InitializeComponent();
        }

        private void mxSharedSettings_Load(object sender, EventArgs e)
        {
            // Clears the placeholder text set at design time.
            labelStatusMsg.Text = "";
        }

        public void labelStatusMsg_Text(string Text)
        {
            if (needDefault_labelStatusMsg_BackColor)
            {
                _labelStatusMsg_Default = labelStatusMsg.BackColor;  // Get original system defined color
                needDefault_labelStatusMsg_BackColor = false;
            }
            labelStatusMsg.Text = Text;
            // For example, "Saved" gets LightSteelBlue, and "" gets back the captured color.
            labelStatusMsg.BackColor = Text.Length > 0 ? _labelStatusMsg_Differ : _labelStatusMsg_Default;
        }
        public void labelStatusMsg_Text(string Text, Color BackColor)
        {
            labelStatusMsg.Text = Text;
            labelStatusMsg.BackColor = BackColor;
        }
    }
}
