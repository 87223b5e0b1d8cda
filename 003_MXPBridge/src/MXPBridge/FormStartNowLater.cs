using System;
using System.Drawing;
using System.Windows.Forms;

namespace MXPBridge
{
    /// <summary>
    /// Shows message lines with a button that does the job now (its text given by the caller,
    /// e.g. "Start Program") and, when allowed, a "Later" button. _doIt tells the caller which
    /// one was pressed; closing the window counts as later.
    /// </summary>
    public class FormStartNowLater : Form
    {
        public bool _doIt = false;

        private Label labelMsg;
        private Button buttonNow;
        private Button buttonLater;

        public FormStartNowLater(string[] msg, string title, string nowButtonText, bool allowLater)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(380, 60 + 16 * msg.Length);

            labelMsg = new Label { Text = string.Join(Environment.NewLine, msg), Location = new Point(12, 12), Size = new Size(356, 16 * msg.Length + 4) };
            buttonNow = new Button { Text = nowButtonText, Size = new Size(110, 25), Location = new Point(ClientSize.Width - 242, ClientSize.Height - 35) };
            buttonNow.Click += (s, e) => { _doIt = true; DialogResult = DialogResult.OK; };
            buttonLater = new Button { Text = "Later", Size = new Size(110, 25), Location = new Point(ClientSize.Width - 122, ClientSize.Height - 35), Visible = allowLater };
            buttonLater.Click += (s, e) => { _doIt = false; DialogResult = DialogResult.Cancel; };

            Controls.Add(labelMsg);
            Controls.Add(buttonNow);
            Controls.Add(buttonLater);
            AcceptButton = buttonNow;
        }
    }
}
