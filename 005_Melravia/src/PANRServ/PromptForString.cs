using System.Windows.Forms;

namespace PANRServ
{
    /// <summary>
    /// Small modal dialog that asks for one string; Cancel gives "".
    /// </summary>
    public static class PromptForString
    {
        public static string ShowDialog(string title, string label, string defaultValue)
        {
            using (Form prompt = new Form())
            {
                prompt.Text = title;
                prompt.FormBorderStyle = FormBorderStyle.FixedDialog;
                prompt.StartPosition = FormStartPosition.CenterParent;
                prompt.MinimizeBox = false;
                prompt.MaximizeBox = false;
                prompt.ClientSize = new System.Drawing.Size(300, 90);

                Label textLabel = new Label { Left = 10, Top = 12, Width = 280, Text = label };
                TextBox textBox = new TextBox { Left = 10, Top = 32, Width = 280, Text = defaultValue ?? "" };
                Button ok = new Button { Text = "OK", Left = 134, Top = 60, Width = 75, DialogResult = DialogResult.OK };
                Button cancel = new Button { Text = "Cancel", Left = 215, Top = 60, Width = 75, DialogResult = DialogResult.Cancel };

                prompt.Controls.Add(textLabel);
                prompt.Controls.Add(textBox);
                prompt.Controls.Add(ok);
                prompt.Controls.Add(cancel);
                prompt.AcceptButton = ok;
                prompt.CancelButton = cancel;

                return prompt.ShowDialog() == DialogResult.OK ? textBox.Text : "";
            }
        }
    }
}
