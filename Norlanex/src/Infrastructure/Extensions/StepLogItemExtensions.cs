using Norlanex.Modules.StepLog.Models;
using System;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// These helpers only track where the motor is believed to be; nothing here moves hardware, so
    /// callers must log every move or the position drifts.
    /// </summary>
    public static class StepLogItemExtensions
    {
        /// <summary>
        /// Adjust the current step position for this step log item.
        /// </summary>
        /// <param name="stepLogItem"></param>
        /// <param name="newPosition"></param>
        public static void AdjustCurrentStepPosition(this StepLogItem stepLogItem, int newPosition)
        {
            // Overwrites the tracked position outright, unlike the clockwise and counterclockwise
            // helpers which apply a relative change.
            stepLogItem.CurrentStepPosition = newPosition;            
        }

        /// <summary>
        /// Decrement the current position by the number of steps moved. This will indicate that the step log moved in the clock wise direction
        /// the number of steps passed in.
        /// </summary>
        /// <param name="stepLogItem"></param>
        /// <param name="steps"></param>
        public static void LogStepsMovedClockwise(this StepLogItem stepLogItem, int steps)
        {
            // Clockwise counts downward: at position 100, logging 30 clockwise steps leaves 70.
            // Swapping the sign here would mirror every stored position.
            stepLogItem.CurrentStepPosition -= steps;
        }

        /// <summary>
        /// Increment the current position by the number of steps moved.  This will indicate that the rotary valve moved in the counter clockwise
        /// the number of steps passed in.
        /// </summary>
        /// <param name="stepLogItem"></param>
        /// <param name="steps"></param>
        public static void LogStepsMovedCounterClockwise(this StepLogItem stepLogItem, int steps)
        {
            // Counterclockwise counts upward: at position 70, logging 30 steps gives 100. No wrap
            // or range limit is applied, so the value can go negative or beyond one turn.
            stepLogItem.CurrentStepPosition += steps;
        }

        /// <summary>
        /// Set the current position (absolute position) as the Calibrated Position. This will occur after a home move command is executed,
        /// indicating that the rotary valve position has stopped at the correct sensor and is considered to be at the Calibrated position.
        /// </summary>
        /// <param name="stepLogItem"></param>
        public static void SetCurrentPositionAsCalibrated(this StepLogItem stepLogItem)
        {
            // Copies the current position, so it must be called only after the home move has
            // finished and every step of that move has been logged.
            stepLogItem.CalibratedStepPosition = stepLogItem.CurrentStepPosition;
        }

        /// <summary>
        /// Set the Current position (absolute position) as the PositiveOff Position.  
        /// </summary>
        /// <param name="stepLogItem"></param>
        public static void SetCurrentPositionAsPositiveOff(this StepLogItem stepLogItem)
        {
            // Same rule as the calibrated snapshot: the position is only meaningful once all
            // preceding moves have been logged.
            stepLogItem.PositiveOffStepPosition = stepLogItem.CurrentStepPosition;
        }

        /// <summary>
        /// Set the current step position to zero. This indicates that the middle of the calibrated sensor is facing the nozzle. This method will be called
        /// when the set zero command is executed and successfully moves the steps to place the rotary valve center on the calibrated sensor.
        /// </summary>
        /// <param name="stepLogItem"></param>
        public static void SetCurrentPositionAsZero(this StepLogItem stepLogItem)
        {
            // Only the current position is reset; the calibrated and positive-off positions keep
            // their old values.
            stepLogItem.CurrentStepPosition = 0;
        }

        /// <summary>
        /// Place the LastLoggedTimeStamp value to the given timestamp. A new time stamp occurs when this step log item logs a step move.
        /// </summary>
        /// <param name="stepLogItem"></param>
        public static void SetNewTimeStamp(this StepLogItem stepLogItem, DateTime timeStamp)
        {
            // The timestamp is stored exactly as given; no conversion to local or UTC time is done
            // here.
            stepLogItem.LastLoggedTimeStamp = timeStamp;
        }

        /// <summary>
        /// Set the position value for the calibrated position (absolute position). This occurs when the system learns about the 3 special
        /// positions the rotary valve possesses.
        /// </summary>
        /// <param name="stepLogItem"></param>
        /// <param name="stepPosition"></param>
        public static void SetPositionAsCalibrated(this StepLogItem stepLogItem, int stepPosition)
        {
            // Takes an explicit value, unlike SetCurrentPositionAsCalibrated, which copies the
            // live position.
            stepLogItem.CalibratedStepPosition = stepPosition;
        }

        /// <summary>
        /// Set the position value for the positive off position (absolute position). This occures when the system learns about the 3 spcial
        /// positions the rotary valve possesses.
        /// </summary>
        /// <param name="stepLogItem"></param>
        /// <param name="stepPosition"></param>
        public static void SetPositionAsPositiveOff(this StepLogItem stepLogItem, int stepPosition)
        {
            stepLogItem.PositiveOffStepPosition = stepPosition;
        }
    }
}
