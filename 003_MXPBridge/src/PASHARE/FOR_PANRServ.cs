#if !M867P
namespace PASHARE
{
    internal class FOR_PANRServ
    {
        //Dormakaba ACX 880 PA Events
        public const string PA_EVNT_null = "null";
        public const string PA_EVNT_empty = "empty";
        public const string PA_EVNT_NORMALRESET = "NORMAL RESET";
        public const string PA_EVNT_LOCKDOWN = "LOCKDOWN";
        public const string PA_EVNT_UNLOCKED = "UNLOCKED";
        public const string PA_EVNT_ADMIT = "ADMIT";

        public const string PA_EVNT_APPROVE = PA_EVNT_ADMIT;

        public const string PA_EVNT_DECLINE = "REJECT";

        public const string PA_EVNT_DECLINENOBADGE = PA_EVNT_DECLINE;
        public const string PA_EVNT_DECLINENOTIMEZONE = PA_EVNT_DECLINE;
        public const string PA_EVNT_DECLINELOCKDOWN = PA_EVNT_DECLINE;

        //Dormakaba ACX 880 Alarm Events
        public const string PA_ONALARM_UNAUTHORIZEDOPEN = "UNAUTHORIZED OPEN";
        public const string PA_ONALARM_EXTENDEDOPEN = "EXTENDED OPEN";
        public const string PA_ONALARM_CONTROLLERFAILURE = "CONTROLLER FAILURE";
        public const string PA_ONALARM_TAMPER = "TAMPER";

        public const string PA_ONALARM_AUXALARM = "ADMIT";
        public const string PA_ONALARM_REXALARM = "ADMIT";


        public const string PA_ONALARM_CREDENTIALREJECTED = "REJECT";
        public const string PA_ONALARM_CREDENTIALEXPIRED = PA_ONALARM_CREDENTIALREJECTED;
        public const string PA_ONALARM_CREDENTIALOVERLIMIT = PA_ONALARM_CREDENTIALREJECTED;

        public static string _quickReqUsersTag = "ALL USERWITHIMAGE";
        public static string _reqReqUsersNoLoginNeeded = "NoLoginNeeded";
    }
}
#endif
