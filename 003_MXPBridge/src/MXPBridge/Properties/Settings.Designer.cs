namespace MXPBridge.Properties
{
    /// <summary>
    /// User settings of the window: start minimised, and the log box's font and colours
    /// (FormMain reads them at load and saves them from the font link).
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool startMinimized
        {
            get { return ((bool)(this["startMinimized"])); }
            set { this["startMinimized"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Drawing.Font logFileFont
        {
            get { return ((global::System.Drawing.Font)(this["logFileFont"])); }
            set { this["logFileFont"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("WindowText")]
        public global::System.Drawing.Color logForeColor
        {
            get { return ((global::System.Drawing.Color)(this["logForeColor"])); }
            set { this["logForeColor"] = value; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Window")]
        public global::System.Drawing.Color logBackColor
        {
            get { return ((global::System.Drawing.Color)(this["logBackColor"])); }
            set { this["logBackColor"] = value; }
        }
    }
}
