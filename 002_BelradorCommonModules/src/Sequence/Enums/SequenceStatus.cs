namespace Belrador.Common.Modules.Sequence.Enums
{
    /// <summary>
    /// State of a sequence row. Blank (the default) is an empty row. Queued is another name for
    /// Queue, so rows queued by the base commands are the rows the derived sequences look for.
    /// </summary>
    public enum SequenceStatus
    {
        Blank,
        Queue,
        Queued = Queue,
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
