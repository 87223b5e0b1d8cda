using System;
using System.Drawing;
using System.Windows.Forms;

namespace hum_config
{
    /// <summary>
    /// Message dialog with a "don't show again" style check box: a title, a message, an optional
    /// second line, the check box text and its first state, and the buttons to offer. The caller
    /// reads _isChecked after ShowDialog.
    /// </summary>
    public class OK_dialog : Form
    {
        public bool _isChecked;

        private Label labelMsg;
        private Label labelMsg2;
        private CheckBox checkBoxHide;
        private FlowLayoutPanel panelButtons;

        public OK_dialog(string title, string msg, string msg2, string checkText, bool isChecked, MessageBoxButtons buttons)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 150);
            _isChecked = isChecked;

            labelMsg = new Label { Text = msg, Location = new Point(12, 12), Size = new Size(396, 40) };
            labelMsg2 = new Label { Text = msg2 ?? "", Location = new Point(12, 54), Size = new Size(396, 20), Visible = msg2 != null };
            checkBoxHide = new CheckBox { Text = checkText, Checked = isChecked, Location = new Point(12, 80), AutoSize = true };
            checkBoxHide.CheckedChanged += (s, e) => { _isChecked = checkBoxHide.Checked; };
            panelButtons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, Height = 36 };

            // Buttons are added right to left, so the last one named ends up leftmost.
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: addButton("Cancel", DialogResult.Cancel); addButton("OK", DialogResult.OK); break;
                case MessageBoxButtons.YesNo: addButton("No", DialogResult.No); addButton("Yes", DialogResult.Yes); break;
                case MessageBoxButtons.YesNoCancel: addButton("Cancel", DialogResult.Cancel); addButton("No", DialogResult.No); addButton("Yes", DialogResult.Yes); break;
                case MessageBoxButtons.RetryCancel: addButton("Cancel", DialogResult.Cancel); addButton("Retry", DialogResult.Retry); break;
                case MessageBoxButtons.AbortRetryIgnore: addButton("Ignore", DialogResult.Ignore); addButton("Retry", DialogResult.Retry); addButton("Abort", DialogResult.Abort); break;
                default: addButton("OK", DialogResult.OK); break;
            }

            Controls.Add(labelMsg);
            Controls.Add(labelMsg2);
            Controls.Add(checkBoxHide);
            Controls.Add(panelButtons);
        }

        private void addButton(string text, DialogResult result)
        {
            Button b = new Button { Text = text, DialogResult = result };
            panelButtons.Controls.Add(b);
            if (result == DialogResult.OK || result == DialogResult.Yes) AcceptButton = b;
            if (result == DialogResult.Cancel || result == DialogResult.No) CancelButton = b;
        }
    }
}
