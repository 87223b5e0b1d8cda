using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MXPBridge;
using Xunit;

namespace Tests.MXPBridge
{
    public class SchedulerTests
    {
        // The device map's "Set" (mxpbListGrid.dataGridViewNames_CellContentClick) makes the dialog
        // first and then sets the row's names and schedule: the dialog shows that schedule, and
        // Save and Exit after ticking one slot keeps the rest.
        [Fact]
        public void ScheduleDialogShowsTheRowsScheduleAndKeepsItOnSave()
        {
            string none = new string('N', 48), work = new string('N', 16) + new string('Y', 20) + new string('N', 12);
            string schedule = string.Join("~", none, work, work, work, work, work, none);
            string label = null, shown = null;
            DialogResult result = DialogResult.None;
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    scheduler fm = new scheduler();
                    mxpbListGrid._thisSchedulerCamerName1 = "Front Door Camera 1";
                    mxpbListGrid._thisSchedulerCamerName2 = "Front door";
                    mxpbListGrid._thisSchedulerSchedule = schedule;
                    fm.Shown += (s, e) =>
                    {
                        label = fm.Controls.OfType<Label>().Single().Text;
                        var grid = fm.Controls.OfType<DataGridView>().Single();
                        shown = string.Join("~", grid.Rows.Cast<DataGridViewRow>().Select(r => new string(r.Cells.Cast<DataGridViewCell>().Select(c => (bool)c.Value ? 'Y' : 'N').ToArray())));
                        grid.Rows[0].Cells[2].Value = true;                          // Sunday 01:00
                        fm.Controls.OfType<Button>().Single(b => b.Text == "Save and Exit").PerformClick();
                    };
                    result = fm.ShowDialog();
                    fm.Dispose();
                }
                catch (Exception ex) { failure = ex; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(30)), "the dialog did not close");
            Assert.Null(failure);

            Assert.Equal("Front Door Camera 1 / Front door", label);
            Assert.Equal(schedule, shown);
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal(string.Join("~", "NNY" + none.Substring(3), work, work, work, work, work, none), mxpbListGrid._thisSchedulerSchedule);
        }
    }
}
