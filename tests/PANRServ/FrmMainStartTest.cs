using System;
using System.IO;
using System.Reflection;
using Melravia.PureAccess.ADPod.Core.PureAccess;
using Melravia.PureAccess.ADPod.Data;
using PANRServ;
using Xunit;

namespace PANRServTests
{
    public class FrmMainStartTest
    {
        // The start as Program.Main does it, on a machine where PANRServ never saved settings:
        // FrmMain's constructor builds the settings DAO and the cloud facade through the Unity
        // Creator and fills the Configuration tab from the settings' defaults (cloud address and
        // credentials empty).
        [Fact]
        public void FrmMain_builds_its_services_from_the_settings()
        {
            // Mono keeps user.config under XDG_DATA_HOME: a fresh folder stands for a first start.
            string xdgDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            try
            {
                using (var form = new FrmMain())
                {
                    var configManager = (ILocalConfigDao)typeof(FrmMain)
                        .GetField("configManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    var facade = typeof(FrmMain)
                        .GetField("pureAccessFacade", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

                    Assert.IsType<LocalConfigDao>(configManager);
                    Assert.IsType<PureAccessFacade>(facade);
                    Assert.False(configManager.CredentialsArePresent());

                    Assert.Equal("1235", form.textBoxInputPort_Text);
                    Assert.Equal("127.0.0.1", form.textBoxOutputIPAddr_Text);
                    Assert.Equal("1225", form.textBoxOutputPort_Text);
                    Assert.Equal("3", form.textBoxLockXSecondsAfterAdmit_Text);
                    Assert.Equal(3, form.comboBxLogCtrl_SelectedIndex);
                    Assert.Equal("1225", configManager.LocalConfig.OutputPort);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", xdgDataHome);
            }
        }
    }
}
