/*
 * Holds a prefix constant and an adjustable seconds limit, shared statically.
 */
namespace ZENVETIA
{
    public class FOR_LORDADOR
    {
        public const string _SYSTEM_ACTRL_ALIVE = "SYSTEM_";

        public static int _AccessCtrlCallMaxNoCallSeconds = 2100;
    }
}
