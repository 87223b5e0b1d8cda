namespace MXPBridge
{
    /// <summary>
    /// Log levels of the status lines written by the DMP, ZK and loader parts (see
    /// FormMain.formMain_UpdateStatus): a line shows when its level is at or below the log level
    /// setting, so MSGBOX_always always shows and MSGBOX_READWRIT only at the wordier settings.
    /// </summary>
    public static class iniTags
    {
        public const int MSGBOX_always = 0;
        public const int MSGBOX_ERROR = 1;
        public const int MSGBOX_NTWKLOG = 3;
        public const int MSGBOX_READWRIT = 4;
    }
}
