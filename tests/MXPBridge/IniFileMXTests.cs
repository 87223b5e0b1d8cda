using System;
using System.IO;
using System.Linq;
using System.Threading;
using MXPBridge;
using Xunit;

namespace Tests.MXPBridge
{
    public class IniFileMXTests
    {
        // Opening an ini adds every entry it lacks, so the device map's save (all five devMap
        // entries, FormMain.selections_deviceMappping) finds each one and shows no
        // "Unable to find INI variable" box.
        [Fact]
        public void OpeningAnIniAddsAllFiveDeviceMapEntries()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mxpbridge-ini-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "im-acx.ini"), "appMode :TYPE: LONG\nappMode :VALU: 1\nappMode :INIT: 1\n");
            Program._thisBaseDir = dir;

            int[] found = null;
            Exception failure = null;
            var ui = new Thread(() =>
            {
                try
                {
                    var formMain = new FormMain();                                  // the ini pushes values into it
                    formMain.openIniFile(Program._inIniFileName, false);
                    found = new[] { "devMapCol1", "devMapCol2", "devMapColGuid", "devMapColDBMSec", "devMapColDBEvent" }.Select(n => formMain._ini.indexOf(n)).ToArray();
                    formMain.Dispose();
                }
                catch (Exception ex) { failure = ex; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(TimeSpan.FromSeconds(30)), "opening the ini did not end (a box?)");
            Assert.Null(failure);
            Assert.All(found, i => Assert.True(i >= 0));
            Directory.Delete(dir, true);
        }
    }
}
