/*
 * Extension methods treat a SequenceItem's ChannelStatus and ChannelError as a state machine.
 * Predicates classify the status as running, queued, ended or disabled, and setters move it to a
 * new status and then rewrite Notes with a matching message. Most setters return early when the
 * status is Disabled, so a disabled row stays fixed until RemoveDisabledState, SetDisabledState or
 * SetAboveStartPsiaState changes it. Validate is the main pipeline: it recomputes IsEnabled, fills
 * a default duration, checks pressure and start time, picks Scheduled or Waiting, and derives
 * EndTime. Setters that append to Notes do so after the status message is written, because
 * SetStateMessage overwrites Notes.
 */
using System;
using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.Sequence.Models;

namespace Norlanex.Infrastructure.Extensions {
public static class SequenceItemExtensions {
    #region All Public methods

    /// <summary>
    /// A row can be cleared only when it is neither Disabled nor in one of the statuses IsRunning
    /// lists. Ended, errored and idle rows all qualify.
    /// </summary>
    public static bool CanClear(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return false;
        }

        if (sample.IsRunning()) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Disabled and running rows are rejected first. The remaining rows are decided by
    /// IsEligibleToRun.
    /// </summary>
    public static bool CanRun(this SequenceItem sample, bool enableContinuousSampling) {
        if (sample.IsDisabled()) {
            return false;
        }

        if (sample.IsRunning()) {
            return false;
        }

        return sample.IsEligibleToRun(enableContinuousSampling);
    }

    public static bool CanBeDisabled(this SequenceItem sample) {
        if (sample.IsRunning()) {
            return false;
        }

        return true;
    }

    public static bool IsDisabled(this SequenceItem sample) {
        if (sample.ChannelStatus == ChannelStatus.Disabled) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only for a row that is not Disabled and has ended while continuous sampling is on. For
    /// example, a Completed row gives true with the flag set and false without it. Rows in a
    /// hardware-fault Error count as ended here too, per IsEnded.
    /// </summary>
    public static bool IsEligibleForAutoClear(this SequenceItem sample, bool enableContinuousSampling) {
        if (sample.IsDisabled()) {
            return false;
        }

        if (enableContinuousSampling && sample.IsEnded()) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Among these helpers, this method and the two setters that skip the Disabled guard are the
    /// only ways out of the Disabled status. Every other state change is blocked while the status
    /// is Disabled.
    /// </summary>
    public static void RemoveDisabledState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            sample.ChannelStatus = ChannelStatus.None;
        }
    }

    /// <summary>
    /// Overlap checks need a complete future time window. CanValidate(true) lets running rows
    /// through but rejects Disabled and ended ones. The start time must exist, the duration must be
    /// positive, and the start must still be later than now. The !(x &gt; 0) form also rejects a
    /// NaN duration.
    /// </summary>
    public static bool CanValidateOverlap(this SequenceItem sample) {
        if (!sample.CanValidate(true)) {
            return false;
        }

        if (!sample.StartTime.HasValue || !(sample.DurationMinutes > 0)) {
            return false;
        }

        if (sample.IsStartTimePassed()) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Resets a row to an empty, enabled, idle entry, and leaves Disabled rows untouched.
    /// IgnorePressureUpdates is reset to false before Pressure is zeroed. Notes is blanked
    /// directly, so no SetStateMessage call is needed after ChannelStatus becomes None.
    /// </summary>
    public static void Clear(this SequenceItem sample, bool keepCanisterId = false) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.EnablePressureUpdates();
        sample.DiagnosticLogFilePath = string.Empty;
        sample.DurationMinutes = 0;
        sample.Pressure = 0;
        sample.StartTime = null;
        sample.EndTime = null;
        sample.Elapsed = TimeSpan.Zero;
        sample.Notes = string.Empty;

        if (!keepCanisterId) {
            sample.CanisterId = string.Empty;
        }

        sample.ChannelStatus = ChannelStatus.None;
        sample.ChannelError = ChannelError.None;
        sample.IsEnabled = true;
        sample.IsAutoSampleRun = false;
        sample.Name = string.Empty;
        sample.IsStartItem = false;
    }

    /// <summary>
    /// Returns the row to idle with empty Notes, because SetErrorMessage maps ChannelError.None to
    /// an empty string.
    /// </summary>
    public static void ClearErrorAndErrorMessage(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.None;
        sample.ChannelError = ChannelError.None;
        sample.SetErrorMessage();
    }

    /// <summary>
    /// Only clears IsEnabled and leaves ChannelStatus as it is, so a row disabled this way still
    /// returns false from IsDisabled. Enable refuses rows whose status is Disabled.
    /// </summary>
    public static void Disable(this SequenceItem sample) {
        sample.IsEnabled = false;
    }

    public static void Enable(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.IsEnabled = true;
    }

    /// <summary>
    /// True only for a row that is not running, has IsEnabled set and whose pressure is strictly
    /// above the limit. With a limit of 5.0, a pressure of 5.0 gives false and 5.1 gives true.
    /// </summary>
    public static bool IsPsiaAboveStartMax(this SequenceItem sample, double maxStartPsia) {
        if (sample.IsRunning()) {
            return false;
        }

        if (!sample.IsEnabled) {
            return false;
        }

        if (sample.Pressure <= maxStartPsia) {
            return false;
        }

        return true;
    }

    public static void ResetChannelState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.None;
        sample.SetStateMessage();
    }

    public static bool IsQueued(this SequenceItem sample) {
        if (sample.ChannelStatus == ChannelStatus.Queued) {
            return true;
        }

        return false;
    }

    public static bool IsCountDown(this SequenceItem sample) {
        if (sample.ChannelStatus == ChannelStatus.CountDown) {
            return true;
        }

        return false;
    }

    public static bool IsPreFlush(this SequenceItem sample) {
        if (sample.ChannelStatus == ChannelStatus.PreFlush) {
            return true;
        }

        return false;
    }

    public static bool IsScheduled(this SequenceItem sample) {
        if (sample.ChannelStatus == ChannelStatus.Scheduled) {
            return true;
        }

        return false;
    }

    public static bool IsPostFlush(this SequenceItem sample) {
        if (sample.ChannelStatus == ChannelStatus.PostFlush) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Running spans CountDown through PostFlush, plus Moving. Queued, Scheduled and Waiting count
    /// as not yet running.
    /// </summary>
    public static bool IsRunning(this SequenceItem sample) {
        switch (sample.ChannelStatus) {
            case ChannelStatus.CountDown:
            case ChannelStatus.PreFlush:
            case ChannelStatus.Sampling:
            case ChannelStatus.PostFlush:
            case ChannelStatus.Moving:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// This is the IsRunning set without CountDown, so the pump is wanted only once flushing or
    /// sampling has begun, or while moving.
    /// </summary>
    public static bool RequiresIntakePump(this SequenceItem sample) {
        switch (sample.ChannelStatus) {
            case ChannelStatus.PreFlush:
            case ChannelStatus.Sampling:
            case ChannelStatus.PostFlush:
            case ChannelStatus.Moving:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Requires a start time and a positive duration, and the status must not be Disabled. Whether
    /// the row is running is not checked.
    /// </summary>
    public static bool IsFillTemplate(this SequenceItem sample) {
        if (!sample.StartTime.HasValue) {
            return false;
        }

        if (!(sample.DurationMinutes > 0)) {
            return false;
        }

        if (sample.IsDisabled()) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// True for a row that is not Disabled or running and has IsEnabled set. Validate clears
    /// IsEnabled on queued and ended rows, so after validation those rows give false.
    /// </summary>
    public static bool CanFill(this SequenceItem sample, bool enableContinousSampling) {
        if (sample.IsDisabled()) {
            return false;
        }

        if (sample.IsRunning()) {
            return false;
        }

        if (sample.IsEnabled) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The state message is written first and the phase is appended after it, giving for example
    /// "Sample aborted during sampling" or "Sample aborted before sampling". Swapping the two calls
    /// would lose the suffix, because SetStateMessage overwrites Notes.
    /// </summary>
    public static void SetAbortedState(this SequenceItem sample, bool wasSampling) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.Aborted;
        sample.SetStateMessage();
        sample.AppendSampleState(wasSampling);
    }

    public static void SetCompletedState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.Completed;
        sample.SetStateMessage();
    }

    /// <summary>
    /// The error setters share one order: status to Error, then the specific ChannelError, then
    /// SetErrorMessage. SetErrorMessage picks Notes from ChannelError, so the code must be set
    /// before the message.
    /// </summary>
    public static void SetCS1200MoveError(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.SetErrorState();
        sample.ChannelError = ChannelError.CS1200MoveFailure;
        sample.SetErrorMessage();
    }

    /// <summary>
    /// Also resets ID, SequenceID, channel and position to One. Unlike Clear, it leaves duration,
    /// pressure and canister untouched and sets Notes to null rather than empty.
    /// </summary>
    public static void SetDefaultValues(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.StartTime = null;
        sample.EndTime = null;
        sample.Error = null;
        sample.ID = null;
        sample.SequenceID = null;
        sample.Notes = null;
        sample.Channel = Channel.One;
        sample.Position = ChannelPosition.One;
        sample.ChannelStatus = ChannelStatus.None;
        sample.ChannelError = ChannelError.None;
        sample.IsEnabled = true;
    }

    /// <summary>
    /// With validation on, rows that fail CanValidateOverlap keep their existing EndTime. With
    /// useCanValidate false, StartTime must have a value, or .Value throws
    /// InvalidOperationException. For example, a start of 10:00 with a 90-minute duration gives an
    /// EndTime of 11:30.
    /// </summary>
    public static void SetEndTime(this SequenceItem sample, bool useCanValidate = true) {
        if (useCanValidate) {
            if (!sample.CanValidateOverlap()) {
                return;
            }
        }

        sample.EndTime = sample.StartTime.Value.AddMinutes(sample.DurationMinutes);
    }

    public static void SetManualAbortState(this SequenceItem sample, bool wasSampling) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.ManualAbort;
        sample.SetStateMessage();
        sample.AppendSampleState(wasSampling);
    }

    /// <summary>
    /// Notes comes from the caller here, because SetStateMessage writes nothing for Moving.
    /// </summary>
    public static void SetMovingState(this SequenceItem sample, string movingMessage) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.Moving;
        sample.Notes = movingMessage;
    }

    public static void SetNoCommunicationError(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.SetErrorState();
        sample.ChannelError = ChannelError.NoCommunication;
        sample.SetErrorMessage();
    }

    public static void SetPowerLossError(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.SetErrorState();
        sample.ChannelError = ChannelError.PowerLoss;
        sample.SetErrorMessage();
    }

    public static void SetUnderFillState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.UnderFill;
        sample.SetStateMessage();
    }

    public static void SetOverFillState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.OverFill;
        sample.SetStateMessage();
    }

    public static void SetMotorStallState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.MotorStall;
        sample.SetStateMessage();
    }

    public static void SetAboveStartPsiaState(this SequenceItem sample) {
        //Not disabling even if disabled because this is set right after there is a state change from disabled to enabled
        sample.ChannelStatus = ChannelStatus.AboveStartPsia;
        sample.SetStateMessage();
    }

    public static void SetDisabledState(this SequenceItem sample) {
        //Not exiting here even if disabled because this is meant to set disable state
        sample.ChannelStatus = ChannelStatus.Disabled;
        sample.SetStateMessage();
    }

    public static void SetPumpFailError(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.SetErrorState();
        sample.ChannelError = ChannelError.PumpFail;
        sample.SetErrorMessage();
    }

    public static void SetCountDownState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.CountDown;
        sample.SetStateMessage();
    }

    /// <summary>
    /// Notes is not touched, and SetStateMessage has no text for the flush phases, so the previous
    /// Notes remain. SetPostFlushState behaves the same way.
    /// </summary>
    public static void SetPreFlushState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.PreFlush;
    }

    public static void SetPostFlushState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.PostFlush;
    }

    /// <summary>
    /// The suffix depends on whether the row has a valid future window. A start one hour ahead with
    /// a 60-minute duration gives "Sample Queued - Scheduled by user". No start time gives "Sample
    /// Queued - Start time auto schedule".
    /// </summary>
    public static void SetQueuedState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.Queued;
        sample.SetStateMessage();
        if (sample.CanValidateOverlap()) {
            sample.Notes += " - Scheduled by user";
        } else {
            sample.Notes += " - Start time auto schedule";
        }
    }

    public static void SetRotaryMoveError(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.SetErrorState();
        sample.ChannelError = ChannelError.RotaryMoveFailure;
        sample.SetErrorMessage();
    }

    public static void SetSamplingState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.Sampling;
        sample.SetStateMessage();
    }

    /// <summary>
    /// ScheduleOverlap is not treated as a sampling error by IsSamplingError, so this row does not
    /// count as ended and Validate still processes it.
    /// </summary>
    public static void SetScheduleOverlapError(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.Error;
        sample.ChannelError = ChannelError.ScheduleOverlap;
        sample.SetErrorMessage();
    }

    public static void DisablePressureUpdates(this SequenceItem sample) {
        sample.IgnorePressureUpdates = true;
    }

    public static void EnablePressureUpdates(this SequenceItem sample) {
        sample.IgnorePressureUpdates = false;
    }

    /// <summary>
    /// Maps ChannelStatus to a fixed Notes message, and the Scheduled text depends on
    /// IsAutoSampleRun. For the active phases and Error, Notes is left as it is, so error text from
    /// SetErrorMessage and a caller's moving message are kept.
    /// </summary>
    public static void SetStateMessage(this SequenceItem sample) {
        switch (sample.ChannelStatus) {
            case ChannelStatus.None:
                sample.Notes = "";
                break;
            case ChannelStatus.Scheduled:
                if (sample.IsAutoSampleRun) {
                    sample.Notes = "Auto Sample Scheduled Run";
                } else {
                    sample.Notes = "Scheduled - Press run to start sequence";
                }
                break;
            case ChannelStatus.Queued:
                sample.Notes = "Sample Queued";
                break;
            case ChannelStatus.Waiting:
                sample.Notes = "Waiting for remote trigger or schedule time";
                break;
            case ChannelStatus.AttachCan:
                sample.Notes = "Attach new canister or open canister valve";
                break;
            case ChannelStatus.Completed:
                sample.Notes = "Sample completed successfully";
                break;
            case ChannelStatus.Aborted:
                sample.Notes = "Sample aborted";
                break;
            case ChannelStatus.MotorStall:
                sample.Notes = "Check Motor - Unable to adjust CS1200";
                break;
            case ChannelStatus.AboveStartPsia:
                sample.Notes = "Pressure is above max start psia";
                break;
            case ChannelStatus.UnderFill:
                sample.Notes = "Sample ended under min target pressure";
                break;
            case ChannelStatus.OverFill:
                sample.Notes = "Sample ended above max target pressure";
                break;
            case ChannelStatus.PsiaMax:
                sample.Notes = "Sample target end pressure reached";
                break;
            case ChannelStatus.ManualAbort:
                sample.Notes = "Sample aborted by user";
                break;
            case ChannelStatus.Disabled:
                sample.Notes = "Position Disabled";
                break;
            case ChannelStatus.CountDown:
            case ChannelStatus.PreFlush:
            case ChannelStatus.PostFlush:
            case ChannelStatus.Moving:
            case ChannelStatus.Sampling:
            case ChannelStatus.Error:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// IsEnabled is recomputed before the CanValidate guard, so skipped running and ended rows
    /// still get IsEnabled false. ValidatePsia may set AttachCan, and ValidateStartTime may set an
    /// Error; either one stops the Scheduled/Waiting step. For example, an idle row with no
    /// duration, low pressure and no start time gets the default duration and Waiting status, and
    /// SetEndTime leaves its EndTime unchanged.
    /// </summary>
    public static void Validate(this SequenceItem sample, double defaultDurationMins, double maxStartPsia) {

        sample.UpdateIsEnabledState();

        if (!sample.CanValidate(false)) {
            return;
        }

        sample.ValidateDurationMins(defaultDurationMins);

        sample.ValidatePsia(maxStartPsia);

        sample.ValidateStartTime();

        sample.ValidateScheduledOrWaitingForTrigger();

        sample.SetEndTime();
    }

    /// <summary>
    /// Non-positive or NaN durations are replaced. For example, 0 with a default of 30 becomes 30,
    /// while 45 stays 45.
    /// </summary>
    public static void ValidateDurationMins(this SequenceItem sample, double defaultDurationMins) {
        if (sample.IsDisabled()) {
            return;
        }

        if (!(sample.DurationMinutes > 0)) {
            sample.DurationMinutes = defaultDurationMins;
        }
    }
    #endregion

    #region All Private methods

    private static void AppendSampleState(this SequenceItem sample, bool wasSampling) {
        string state = " during sampling";
        if (!wasSampling) {
            state = " before sampling";
        }

        sample.Notes += state;
    }

    /// <summary>
    /// Disabled and ended rows are always rejected. Running rows are rejected only when
    /// isOverlapValidation is false.
    /// </summary>
    private static bool CanValidate(this SequenceItem sample, bool isOverlapValidation) {
        if (sample.IsDisabled()) {
            return false;
        }

        if (!isOverlapValidation && sample.IsRunning()) {
            return false;
        }

        if (sample.IsEnded()) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Has the same effect as the public ResetChannelState. Notes becomes empty because
    /// SetStateMessage maps None to an empty string.
    /// </summary>
    private static void ClearStateAndStateMessage(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.None;
        sample.SetStateMessage();
    }

    /// <summary>
    /// Idle rows (None, Scheduled or Waiting once validated, Queued for the running sequence) may
    /// run; PsiaMax and AboveStartPsia may be run again directly. Other ended statuses need
    /// continuous sampling to qualify.
    /// </summary>
    private static bool IsEligibleToRun(this SequenceItem sample, bool enableContinuousSampling) {
        if (sample.IsDisabled()) {
            return false;
        }

        // Ended rows qualify here before the status list is checked, for example a Completed row
        // when continuous sampling is on.
        if (sample.IsEligibleForAutoClear(enableContinuousSampling)) {
            return true;
        }

        switch (sample.ChannelStatus) {
            case ChannelStatus.AboveStartPsia:
            case ChannelStatus.PsiaMax:
            case ChannelStatus.None:
            case ChannelStatus.Scheduled:
            case ChannelStatus.Queued:
            case ChannelStatus.Waiting:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Error counts as ended only for the hardware and communication faults listed in
    /// IsSamplingError. ScheduleOverlap and StartTimePassed errors leave the row open for
    /// revalidation.
    /// </summary>
    private static bool IsEnded(this SequenceItem sample) {
        switch (sample.ChannelStatus) {
            case ChannelStatus.Error:
                return sample.IsSamplingError();
            case ChannelStatus.AboveStartPsia:
            case ChannelStatus.Completed:
            case ChannelStatus.Aborted:
            case ChannelStatus.PsiaMax:
            case ChannelStatus.ManualAbort:
            case ChannelStatus.UnderFill:
            case ChannelStatus.OverFill:
            case ChannelStatus.MotorStall:
                return true;
            default:
                break;
        }

        return false;
    }
    
    private static bool IsErrored(this SequenceItem sample) {

        if (sample.ChannelStatus == ChannelStatus.Error) {
            return true;
        }

        return false;
    }

    private static bool IsSamplingError(this SequenceItem sample) {
        if (!sample.IsErrored()) {
            return false;
        }

        switch (sample.ChannelError) {
            case ChannelError.PumpFail:
            case ChannelError.RotaryMoveFailure:
            case ChannelError.CS1200MoveFailure:
            case ChannelError.PowerLoss:
            case ChannelError.NoCommunication:
                return true;
            case ChannelError.ScheduleOverlap:
            case ChannelError.None:
            case ChannelError.StartTimePassed:
            default:
                return false;
        }

    }

    /// <summary>
    /// Compares against local DateTime.Now. A start equal to now counts as passed, and a missing
    /// start never does.
    /// </summary>
    private static bool IsStartTimePassed(this SequenceItem sample) {
        if (!sample.StartTime.HasValue) {
            return false;
        }

        DateTime now = DateTime.Now;
        if (sample.StartTime.Value > now) {
            return false;
        }

        return true;
    }

    private static void SetAttachCanState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.AttachCan;
        sample.SetStateMessage();
    }

    /// <summary>
    /// ChannelError.None blanks Notes, and any error without a mapping leaves Notes unchanged.
    /// </summary>
    private static void SetErrorMessage(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        switch (sample.ChannelError) {
            case ChannelError.CS1200MoveFailure:
                sample.Notes = "CS1200 Movement Failure";
                break;
            case ChannelError.RotaryMoveFailure:
                sample.Notes = "Rotary Movement Failure";
                break;
            case ChannelError.PumpFail:
                sample.Notes = "Pump Fail: Flow is insufficient";
                break;
            case ChannelError.PowerLoss:
                sample.Notes = "Power was lost during sampling";
                break;
            case ChannelError.ScheduleOverlap:
                sample.Notes = "Start time overlaps with a scheduled sample";
                break;
            case ChannelError.StartTimePassed:
                sample.Notes = "Start time has passed, reschedule a new time";
                break;
            case ChannelError.NoCommunication:
                sample.Notes = "Instrument is not communicating";
                break;
            case ChannelError.None:
                sample.Notes = "";
                break;
            default:
                break;
        }
    }

    private static void SetErrorState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.Error;
    }

    private static void SetScheduledState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.Scheduled;
        sample.SetStateMessage();
    }

    private static void SetStartTimePassedError(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.Error;
        sample.ChannelError = ChannelError.StartTimePassed;
        sample.SetErrorMessage();
    }

    private static void SetWaitingForTriggerState(this SequenceItem sample) {
        if (sample.IsDisabled()) {
            return;
        }

        sample.ChannelStatus = ChannelStatus.Waiting;
        sample.SetStateMessage();
    }

    /// <summary>
    /// Queued rows also get IsEnabled false even though they pass CanValidate. Enable refuses
    /// Disabled rows, so the final call reaches only rows such as idle, Scheduled, Waiting,
    /// AttachCan or scheduling-error ones.
    /// </summary>
    private static void UpdateIsEnabledState(this SequenceItem sample) {
        if (sample.IsRunning() || sample.IsQueued() || sample.IsEnded() || sample.IsDisabled()) {
            sample.Disable();
            return;
        }

        sample.Enable();
    }

    /// <summary>
    /// A row over the pressure limit becomes AttachCan. Once the pressure is back within range, a
    /// leftover AttachCan is cleared to None so later steps can schedule the row again.
    /// IsPsiaAboveStartMax needs IsEnabled, so this step depends on UpdateIsEnabledState running
    /// first in Validate.
    /// </summary>
    private static void ValidatePsia(this SequenceItem sample, double maxStartPsia) {

        if (sample.IsPsiaAboveStartMax(maxStartPsia)) {
            sample.SetAttachCanState();
            return;
        }

        if (sample.ChannelStatus == ChannelStatus.AttachCan) {
            sample.ClearStateAndStateMessage();
        }

    }

    /// <summary>
    /// Errored, AttachCan and Queued rows keep their status. Any other row becomes Waiting without
    /// a start time, or Scheduled with one. A start already in the past was turned into an Error by
    /// ValidateStartTime, so the row returns early here.
    /// </summary>
    private static void ValidateScheduledOrWaitingForTrigger(this SequenceItem sample) {
        if (sample.IsErrored() || sample.ChannelStatus == ChannelStatus.AttachCan || sample.ChannelStatus == ChannelStatus.Queued) {
            return;
        }

        if (!sample.StartTime.HasValue) {
            sample.SetWaitingForTriggerState();
            return;
        }

        sample.SetScheduledState();
    }

    /// <summary>
    /// A passed start sets the StartTimePassed error. If that error is still present but the start
    /// is now in the future or removed, it is cleared. For an AttachCan row only the code is reset,
    /// so the attach-can status and message remain. Any other row also returns to None with empty
    /// Notes.
    /// </summary>
    private static void ValidateStartTime(this SequenceItem sample) {
        if (sample.IsStartTimePassed()) {
            sample.SetStartTimePassedError();
            return;
        }

        if (sample.ChannelError == ChannelError.StartTimePassed) {
            if (sample.ChannelStatus == ChannelStatus.AttachCan) {
                sample.ChannelError = ChannelError.None;
            } else {
                sample.ClearErrorAndErrorMessage();
            }
        }
    }
    #endregion
}
}
