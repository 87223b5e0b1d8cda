using System;
using System.Drawing;
using System.Windows.Forms;

namespace MXPBridge
{
    /// <summary>
    /// Asked before the application mode changes: OK saves the settings, stores the new mode and
    /// closes the application; Cancel keeps the old mode. Where allowed, the operator may also
    /// have the local reader set to the one recommended for the new mode (_useRecomendedReader).
    /// </summary>
    public class NewAppModeQuestion : Form
    {
        public bool _useRecomendedReader = false;

        private Label labelMsg;
        private CheckBox checkBoxRecomendedReader;
        private Button buttonOK;
        private Button buttonCancel;

        public NewAppModeQuestion(bool _allowSave)
        {
            Text = "Application Mode";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 130);

            labelMsg = new Label
            {
                Text = "Changing the application mode saves the current settings and closes the application."
                    + Environment.NewLine + "The new mode is used at the next start.",
                Location = new Point(12, 12),
                Size = new Size(376, 40)
            };
            checkBoxRecomendedReader = new CheckBox { Text = "Use the local reader recommended for the new mode", Location = new Point(12, 58), AutoSize = true, Checked = _allowSave, Enabled = _allowSave };
            buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(232, 95), Size = new Size(75, 25) };
            buttonOK.Click += (s, e) => { _useRecomendedReader = checkBoxRecomendedReader.Checked; };
            buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(313, 95), Size = new Size(75, 25) };

            Controls.Add(labelMsg);
            Controls.Add(checkBoxRecomendedReader);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }
    }
}
