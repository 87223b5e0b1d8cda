using System;
using System.Drawing;
using System.Windows.Forms;

namespace MXPBridge
{
    /// <summary>
    /// Weekly schedule editor of one device mapping row (opened from the grid's "Set" button).
    /// It shows mxpbListGrid._thisSchedulerSchedule as 7 days (Sunday first) by 48 half-hours,
    /// a ticked cell being "Y"; "Save and Exit" writes the grid back to _thisSchedulerSchedule as
    /// the seven 48-character day strings joined by '~' and closes with OK.
    /// </summary>
    public class scheduler : Form
    {
        /// <summary>
        /// Whether a saved schedule is also committed to the ini: below 0 not asked yet, 1 yes,
        /// 0 no (set by the grid after the first save).
        /// </summary>
        public static int _buttonSchedSaveAndExit_toIniAlso = -1;

        private const int _DAYS = 7;
        private const int _SLOTS = 48;

        private Label labelCamera;
        private DataGridView dataGridViewSched;
        private Button buttonSchedSaveAndExit;
        private Button buttonSchedCancel;

        public scheduler()
        {
            Text = "Schedule";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(900, 290);

            labelCamera = new Label { Location = new Point(12, 9), Size = new Size(876, 18) };

            dataGridViewSched = new DataGridView
            {
                Location = new Point(12, 30),
                Size = new Size(876, 215),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersWidth = 90,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize
            };
            for (int slot = 0; slot < _SLOTS; slot++)
            {
                DataGridViewCheckBoxColumn col = new DataGridViewCheckBoxColumn();
                col.HeaderText = (slot % 2 == 0) ? (slot / 2).ToString("00") : "";
                col.Width = 16;
                col.SortMode = DataGridViewColumnSortMode.NotSortable;
                col.ToolTipText = (slot / 2).ToString("00") + ":" + ((slot % 2) * 30).ToString("00");
                dataGridViewSched.Columns.Add(col);
            }
            // The grid sets the row's names and schedule after making the dialog: read them when it is shown.
            Load += (s, e) =>
            {
                labelCamera.Text = mxpbListGrid._thisSchedulerCamerName1 + " / " + mxpbListGrid._thisSchedulerCamerName2;
                string[] days = mxpbListGrid._thisSchedulerSchedule.Split('~');
                for (int d = 0; d < _DAYS; d++)
                {
                    string day = d < days.Length ? days[d] : "";
                    int r = dataGridViewSched.Rows.Add();
                    dataGridViewSched.Rows[r].HeaderCell.Value = ((DayOfWeek)d).ToString();
                    for (int slot = 0; slot < _SLOTS; slot++)
                    {
                        dataGridViewSched.Rows[r].Cells[slot].Value = slot < day.Length && char.ToUpper(day[slot]) == 'Y';
                    }
                }
            };

            buttonSchedSaveAndExit = new Button { Text = "Save and Exit", Size = new Size(100, 25), Location = new Point(682, 255), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            buttonSchedSaveAndExit.Click += buttonSchedSaveAndExit_Click;
            buttonSchedCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Size = new Size(100, 25), Location = new Point(788, 255), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };

            Controls.Add(labelCamera);
            Controls.Add(dataGridViewSched);
            Controls.Add(buttonSchedSaveAndExit);
            Controls.Add(buttonSchedCancel);
            CancelButton = buttonSchedCancel;
        }

        private void buttonSchedSaveAndExit_Click(object sender, EventArgs e)
        {
            dataGridViewSched.EndEdit();
            string[] days = new string[_DAYS];
            for (int d = 0; d < _DAYS; d++)
            {
                char[] slots = new char[_SLOTS];
                for (int slot = 0; slot < _SLOTS; slot++)
                {
                    slots[slot] = (dataGridViewSched.Rows[d].Cells[slot].Value as bool? ?? false) ? 'Y' : 'N';
                }
                days[d] = new string(slots);
            }
            mxpbListGrid._thisSchedulerSchedule = string.Join("~", days);
            DialogResult = DialogResult.OK;
        }
    }
}
