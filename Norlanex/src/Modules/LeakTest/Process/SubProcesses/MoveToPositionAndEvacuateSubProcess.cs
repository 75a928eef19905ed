/*
 * Prepares one position for the leak test. It moves and adjusts the CS1200 to Positive Off, turns
 * the rotary valve to the position when the channel uses one, and evacuates it. On eight-position
 * channels it then turns on to the next rotary position. It reads the position from the shared
 * parameters and reports through IsCancelled, which it also returns.
 */
using System;
using Belrador.Logging;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.LeakTest.Process.Steps;

namespace Norlanex.Modules.LeakTest.Process.SubProcesses
{
    internal class MoveToPositionAndEvacuateSubProcess : E1900ProcessBase<LeakTestParameters>
    {
        internal MoveToPositionAndEvacuateSubProcess( CoreChannel core )
            : base( core, "LeakTestProcess" )
        {
        }

        protected override bool PerformProcess(object arg)
        {
            // Any other argument type does nothing and returns true, the same value a cancelled
            // run returns.
            if (!(arg is LeakTestParameters parameters)) return true;

            try
            {
                // Set before MoveCS1200ToPosition is created with these parameters.
                parameters.CS1200TargetPosition = Infrastructure.Enums.CS1200Positions.PositiveOff;

                if (!parameters.IsCancelled)
                {
                    parameters.AddEntryToLeakTestLog($"{DateTime.Now} - Moving CS1200 to Positive Off ...");
                }

                RunStep(new MoveCS1200ToPosition(Core, parameters), false);
                RunStep(new AdjustCS1200(Core, parameters, true), false);

                if (!parameters.IsCancelled)
                {
                    parameters.AddEntryToLeakTestLog($"{DateTime.Now} - Moving CS1200 to Positive Off DONE");
                }

                if (parameters.ChannelConfiguration.UsesRotaryValve())
                {
                    if (!parameters.IsCancelled)
                    {
                        parameters.AddEntryToLeakTestLog($"{DateTime.Now} - Moving Rotary Valve to Position {parameters.Position.GetDisplayName()} ...");
                    }

                    // The valve target is the position's display name, the same text used in the
                    // log entries.
                    parameters.RotaryValveTargetPosition = parameters.Position.GetDisplayName(); ;
                    RunStep(new MoveRotaryValve(Core, parameters), false);

                    if (!parameters.IsCancelled)
                    {
                        parameters.AddEntryToLeakTestLog($"{DateTime.Now} - Moving Rotary Valve to Position {parameters.Position.GetDisplayName()} DONE");
                    }
                }

                RunStep(new EvacuatePosition(Core, parameters), false);

                if (parameters.ChannelConfiguration.IsEightPosition())
                {
                    // The off position is the rotary position after the evacuated one, looked up
                    // by its display name.
                    string offPosition = Core.RotaryPositions.GetPosition(parameters.Position.GetDisplayName()).NextPositionAsString;

                    if (!parameters.IsCancelled)
                    {
                        parameters.AddEntryToLeakTestLog($"{DateTime.Now} - Moving Rotary Valve to Off Position {offPosition} ...");
                    }

                    parameters.RotaryValveTargetPosition = offPosition;
                    RunStep(new MoveRotaryValve(Core, parameters), false);

                    if (!parameters.IsCancelled)
                    {
                        parameters.AddEntryToLeakTestLog($"{DateTime.Now} - Moving Rotary Valve to Off Position {offPosition} DONE");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any step error is written to the leak test log and the debug log, then turned
                // into a cancellation. The caller's loop then stops, and this position is not
                // counted as evacuated.
                parameters.AddEntryToLeakTestLog($"{DateTime.Now} -  MoveToPositionAndEvacuate Error: {ex.Message}");
                DebugLog.WriteToLog(Core.LogDirectory, ex, "");
                parameters.IsCancelled = true;
            }

            // True means the run was cancelled, here or earlier.
            return parameters.IsCancelled;
        }
    }
}
