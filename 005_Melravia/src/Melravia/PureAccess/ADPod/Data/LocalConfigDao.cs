using System.Configuration;
using System.Security.Cryptography;
using System.Xml;
using Melravia.PureAccess.ADPod.Entity;
using PANRServ.Properties;

namespace Melravia.PureAccess.ADPod.Data
{
    /// <summary>
    /// Loads the user-scoped application settings into LocalConfig and writes them back, keeping
    /// the settings section encrypted on disk.
    /// </summary>
    public class LocalConfigDao : ILocalConfigDao
    {
        public LocalConfigEntity LocalConfig { get; set; }

        static LocalConfigDao()
        {
            // Mono's CryptoConfig lacks the XML-encryption name of the AES key that the RSA
            // provider writes, so the protected section could be written but not read back.
            CryptoConfig.AddAlgorithm(typeof(RijndaelManaged), "http://www.w3.org/2001/04/xmlenc#aes256-cbc");
        }

        public LocalConfigDao()
        {
            this.LocalConfig = new LocalConfigEntity();
            // Runs on construction, so creating this DAO may rewrite the user config file.
            this.InitializeConfig();
        }

        private ConfigurationSection GetUserSettingsConfiguration(Configuration configuration)
        {
            return configuration.GetSection("userSettings/PANRServ.Properties.Settings");
        }

        public void InitializeConfig()
        {
            Configuration localDataConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            ConfigurationSection settingsSection = GetUserSettingsConfiguration(localDataConfig);
            // Encrypts the settings section with the RSA provider the first time it is found
            // unprotected; ForceSave plus a full save make sure the encrypted section is written
            // even though no values changed.
            if (settingsSection != null && !settingsSection.SectionInformation.IsProtected)
            {
                // The RSA key container belongs to the machine, so the file cannot be decrypted
                // when copied elsewhere. (DPAPI, which Windows alone has, is not used: Mono
                // names the RSA provider as its portable one.)
                settingsSection.SectionInformation.ProtectSection("RsaProtectedConfigurationProvider");
                settingsSection.SectionInformation.ForceSave = true;
                localDataConfig.Save(ConfigurationSaveMode.Full);
            }
            // The values SaveLocalConfig wrote into this protected section (under Mono the only
            // copy, see there) are given to Settings.Default; a setting the user never saved has
            // no value here under Mono and keeps its default.
            if (settingsSection != null)
            {
                foreach (SettingElement element in ((ClientSettingsSection)settingsSection).Settings)
                {
                    if (element.Value.ValueXml != null)
                        Settings.Default[element.Name] = element.Value.ValueXml.InnerText;
                }
            }

            LocalConfig.PAUrl = Settings.Default.PureAccessUrl;
            LocalConfig.PAUsername = Settings.Default.PureAccessUserName;
            LocalConfig.PAPassword = Settings.Default.PureAccessPassword;
            LocalConfig.LockXSecondsAfterAdmit = Settings.Default.LockXSecondsAfterAdmit;
            LocalConfig.UrlStripPort = Settings.Default.UrlStripPort;
            LocalConfig.BasicInFasterBool = Settings.Default.BasicInFaster;
            LocalConfig.InputPort = Settings.Default.MilestoneInputPort;
            LocalConfig.InputUser = Settings.Default.MilestoneInputUser;
            LocalConfig.InputPass = Settings.Default.MilestoneInputPass;
            LocalConfig.InputImgPath = Settings.Default.MilestoneInputImagePath;
            LocalConfig.OutputIP = Settings.Default.ImacxOutputIP;
            LocalConfig.OutputPort = Settings.Default.ImacxOutputPort;
            LocalConfig.SrvcLogDays = Settings.Default.ServiceLogDays;
            LocalConfig.LogToFile = Settings.Default.LogToFile;
            LocalConfig.LogLevel = Settings.Default.LogLevel;
            LocalConfig.LogTStamp = Settings.Default.LogTimeStamp;
            LocalConfig.LogMaxBytes = Settings.Default.LogMaxBytes;
            LocalConfig.TenantId = Settings.Default.TenantId;
            LocalConfig.TimezoneFile = Settings.Default.TimezoneFile;
            LocalConfig.UserId = Settings.Default.UserId;
            LocalConfig.AppWidth = Settings.Default.AppWidth;
            LocalConfig.AppHeight = Settings.Default.AppHeight;
            LocalConfig.AppX = Settings.Default.AppX;
            LocalConfig.AppY = Settings.Default.AppY;
        }

        public void SaveLocalConfig()
        {
            Configuration localDataConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            ConfigurationSection settingsSection = GetUserSettingsConfiguration(localDataConfig);
            // Values are saved only while the section is protected; if it is unprotected, or
            // missing so that settingsSection is null, changes to LocalConfig are not persisted or
            // the call throws.
            if (settingsSection.SectionInformation.IsProtected)
            {
                Settings.Default.PureAccessUserName = LocalConfig.PAUsername;
                Settings.Default.PureAccessPassword = LocalConfig.PAPassword;
                Settings.Default.LockXSecondsAfterAdmit = LocalConfig.LockXSecondsAfterAdmit;
                Settings.Default.UrlStripPort = LocalConfig.UrlStripPort;
                Settings.Default.BasicInFaster = LocalConfig.BasicInFasterBool;
                Settings.Default.PureAccessUrl = LocalConfig.PAUrl;
                Settings.Default.MilestoneInputPort = LocalConfig.InputPort;
                Settings.Default.MilestoneInputUser = LocalConfig.InputUser;
                Settings.Default.MilestoneInputPass = LocalConfig.InputPass;
                Settings.Default.MilestoneInputImagePath = LocalConfig.InputImgPath;
                Settings.Default.ImacxOutputIP = LocalConfig.OutputIP;
                Settings.Default.ImacxOutputPort = LocalConfig.OutputPort;
                Settings.Default.ServiceLogDays = LocalConfig.SrvcLogDays;
                Settings.Default.LogToFile = LocalConfig.LogToFile;
                Settings.Default.LogLevel = LocalConfig.LogLevel;
                Settings.Default.LogTimeStamp = LocalConfig.LogTStamp;
                Settings.Default.LogMaxBytes = LocalConfig.LogMaxBytes;
                Settings.Default.TenantId = LocalConfig.TenantId;
                Settings.Default.TimezoneFile = LocalConfig.TimezoneFile;
                Settings.Default.UserId = LocalConfig.UserId;
                Settings.Default.AppWidth = LocalConfig.AppWidth;
                Settings.Default.AppHeight = LocalConfig.AppHeight;
                Settings.Default.AppX = LocalConfig.AppX;
                Settings.Default.AppY = LocalConfig.AppY;
                // Writes every listed field together; any LocalConfig field missing from this list
                // is never persisted.
                Settings.Default.Save();

                // Mono keeps Settings.Default's user file apart from the one opened here (and
                // saves no value over a default of PANRServ.exe.config), so the values are also
                // written into this file's protected section, which stays encrypted on disk. On
                // Windows both are the same file, reopened here after Settings.Default wrote it.
                localDataConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                ClientSettingsSection savedSection = (ClientSettingsSection)GetUserSettingsConfiguration(localDataConfig);
                foreach (SettingsPropertyValue value in Settings.Default.PropertyValues)
                {
                    SettingElement element = savedSection.Settings.Get(value.Name);
                    element.Value.ValueXml = new XmlDocument().CreateElement("value");
                    element.Value.ValueXml.InnerText = (string)value.SerializedValue;
                }
                localDataConfig.Save(ConfigurationSaveMode.Full);
            }              
        }

        public bool CredentialsArePresent()
        {
            // Both the username and the password must be non-empty; values that are only
            // whitespace still count as present.
            return !string.IsNullOrEmpty(LocalConfig.PAUsername) && !string.IsNullOrEmpty(LocalConfig.PAPassword);
        }
    }
}
