using System;
using System.Drawing;
using System.Windows.Forms;

namespace MXPBridge
{
    /// <summary>
    /// Start-up splash window: the product name on a borderless window in the middle of the
    /// screen (FormMain.fsplash).
    /// </summary>
    public class FormSplash : Form
    {
        public FormSplash()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 120);
            Controls.Add(new Label { Text = "MELRAVIA IM-ACX", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Font = new Font(FontFamily.GenericSansSerif, 16F, FontStyle.Bold) });
        }
    }
}
