namespace Melravia.PureAccess.ADPod.Entity.PureAccess
{
    /// <summary>
    /// admit is 0 and the rest follow as 1 to 4, so reordering changes their numbers.
    /// </summary>
    public enum CommandType
    {
        admit = 0,
        lockdown,
        schedule,
        unlock,
        setnormal
    }
}
