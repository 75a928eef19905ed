namespace Belrador.Common.Modules.Sequence.Enums
{
    /// <summary>
    /// State of a sequence row. Blank (the default) is an empty row. Queue marks a row waiting to run.
    /// </summary>
    public enum SequenceStatus
    {
        Blank,
        Queue,
        Repeat,
        Running,
        Skipped,
        Canceled,
        Completed,
        Pending,
        InProcess,
        Waiting,
        Untested,
        Undetermined
    }
}
