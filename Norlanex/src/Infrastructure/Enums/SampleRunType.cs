namespace Norlanex.Infrastructure.Enums;

/// <summary>
/// Values indicating the type of samples run, run through the sequence, single sample.
/// </summary>
public enum SampleRunType
{

    /// <summary>
    /// Not tiggered by an event.
    /// </summary>
    None,

    /// <summary>
    /// Single sample run
    /// </summary>
    Single,

    /// <summary>
    /// Full sequence run, from the first item 1st position (channel 1 only), to the last item 16 or 8 position
    /// </summary>
    Sequence,

    /// <summary>
    /// Run the sequence, on the selected item in the UI view, it won't backup if an earlier
    /// item was selected in the UI
    /// </summary>
    SequenceStartAtSelectedItem,

    /// <summary>
    /// Restarts a sequence, from the first item not completed, used to restart a sequence interrupted due
    /// to channel processing errors, frequently the dredded "out of sync error", caused by operator removal of canister
    /// </summary>
    RestartSequence,
    /// <summary>
    /// These members follow the documented ones; because values are implicit, new members belong at
    /// the end to keep stored values stable.
    /// </summary>
    RestartSingle,
    ContactClosedStart,
    DataLoggerStart,
    AutoSample,
    MissedSample,
    SelectedSample,
    
}
