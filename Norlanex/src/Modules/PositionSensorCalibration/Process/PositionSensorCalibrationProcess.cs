/*
 * Calibrates the position pressure sensors that the user selects, out of eight items built at
 * construction. PerformProcess checks that something is selected and builds parameters that share
 * the live log list. It then takes one of two paths: all selected items together when the
 * calibration tool is used, or one item at a time. Each run goes through DoNextItem, which repeats
 * gain and zero calibration and then verification until every item reports done or the run is
 * cancelled, and then executes the save command. Log text is kept in three places: in an
 * observable list under its SyncRoot lock, in a text file under a separate lock, and in the
 * process status.
 */
using Belrador.Logging;
using Belrador.MVVM.Commands;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Models;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.PositionSensorCalibration.Models;
using Norlanex.Modules.PositionSensorCalibration.Process.Steps;
using Norlanex.Modules.PositionSensorCalibration.Process.SubProcesses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Data;

namespace Norlanex.Modules.PositionSensorCalibration.Process
{
    sealed class PositionSensorCalibrationProcess : E1900ProcessBase<PositionSensorCalibrationParameters>
    {
        #region Private Fields
        /// <summary>
        /// Bounds only the gain-and-zero repeats inside one DoInitialCalibration call; the outer
        /// loop in DoNextItem ends only when every item reports done or the run is cancelled.
        /// </summary>
        private const int MAX_CALIBRATION_ATTEMPTS = 3;
        /// <summary>
        /// Backing list for CalibrationLog; the same instance is passed to the parameters, so steps
        /// append to this list too.
        /// </summary>
        private readonly ObservableCollection<string> _CalibrationLog = new ObservableCollection<string>();
        private readonly object _CalibrationLogLock;
        private readonly BelradorCommand _SaveUnicardCalibrationCommand;
        /// <summary>
        /// Guards appends to the log file, so file writes are never made while holding the
        /// collection lock.
        /// </summary>
        private readonly object _FileWriteLock = new object();
        /// <summary>
        /// The file name is concatenated directly to the logs directory string, with no separator
        /// added.
        /// </summary>
        private readonly string _LogPath = Paths.Current.Logs + "PositionSensorCalibrationLog.txt";
        private bool _UsingCalibrationTool;
        private readonly ObservableCollection<PositionSensorCalibrationItem> _PositionSensorCalibrationItems = new ObservableCollection<PositionSensorCalibrationItem>();
        /// <summary>
        /// Work queue for the one-at-a-time path; each item is removed after its DoNextItem pass.
        /// </summary>
        private readonly List<PositionSensorCalibrationItem> _ItemsToDo = new List<PositionSensorCalibrationItem>();
        #endregion
        #region Constructor
        internal PositionSensorCalibrationProcess(CoreChannel core, PressureSensors pressureSensors, BelradorCommand saveUnicardCalibrationCommand) : base(core, nameof(PositionSensorCalibrationProcess))
        {
            SelectedItems = new ObservableCollection<PositionSensorCalibrationItem>();

            CreatePositionSensorCalibrationItems(pressureSensors);

            PositionSensorCalibrationItems = new ReadOnlyObservableCollection<PositionSensorCalibrationItem>(_PositionSensorCalibrationItems);
            CalibrationLog = new ReadOnlyObservableCollection<string>(_CalibrationLog);
            // The parameters write to the same log, so the lock is the collection's own SyncRoot.
            _CalibrationLogLock = ((System.Collections.ICollection)_CalibrationLog).SyncRoot;
            // Lets WPF bindings enumerate the log while other threads add to it, as long as every
            // writer locks on this same object.
            BindingOperations.EnableCollectionSynchronization(CalibrationLog, _CalibrationLogLock);
            _SaveUnicardCalibrationCommand = saveUnicardCalibrationCommand;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Stamps the text with local time for the on-screen list and the file, but passes the bare
        /// text to SetStatus.
        /// </summary>
        internal void AddEntryToCalibrationLog(string text)
        {
            var msg = $"{DateTime.Now.ToString()} - {text}";
            lock (_CalibrationLogLock)
            {
                _CalibrationLog.Add(msg);
            }
            // Runs after the collection lock is released, so a slow file write does not block
            // readers of the bound list.
            WriteToCalibrationLog(msg);
            SetStatus(text);
        }
        #endregion
        #region Private Methods
        private void CreatePositionSensorCalibrationItems(PressureSensors pressureSensors)
        {
            _PositionSensorCalibrationItems.Add(new PositionSensorCalibrationItem(ChannelPosition.One, pressureSensors.Position1Pressure));
            _PositionSensorCalibrationItems.Add(new PositionSensorCalibrationItem(ChannelPosition.Two, pressureSensors.Position2Pressure));
            _PositionSensorCalibrationItems.Add(new PositionSensorCalibrationItem(ChannelPosition.Three, pressureSensors.Position3Pressure));
            _PositionSensorCalibrationItems.Add(new PositionSensorCalibrationItem(ChannelPosition.Four, pressureSensors.Position4Pressure));
            _PositionSensorCalibrationItems.Add(new PositionSensorCalibrationItem(ChannelPosition.Five, pressureSensors.Position5Pressure));
            _PositionSensorCalibrationItems.Add(new PositionSensorCalibrationItem(ChannelPosition.Six, pressureSensors.Position6Pressure));
            _PositionSensorCalibrationItems.Add(new PositionSensorCalibrationItem(ChannelPosition.Seven, pressureSensors.Position7Pressure));
            _PositionSensorCalibrationItems.Add(new PositionSensorCalibrationItem(ChannelPosition.Eight, pressureSensors.Position8Pressure));

        }

        /// <summary>
        /// Reopens the file in append mode for every message, which creates it if it is missing.
        /// Any exception is written to the debug log and to trace and then swallowed, so a logging
        /// failure never ends the calibration.
        /// </summary>
        private void WriteToCalibrationLog(string message)
        {
            lock (_FileWriteLock)
            {
                try
                {
                    using (var outputFile = new StreamWriter(_LogPath, true))
                    {
                        outputFile.WriteLine(message);
                    }
                }
                catch (Exception e)
                {
                    DebugLog.WriteToLog(Core.LogDirectory, e);
                    Trace.WriteLine(e.Message);
                    Trace.WriteLine(e.StackTrace);
                }
            }
        }

        protected override PositionSensorCalibrationParameters BuildParameters()
        {
            // Passes the mutable backing list rather than the read-only wrapper, so entries the
            // parameters add appear in CalibrationLog.
            return new PositionSensorCalibrationParameters(Core.Configuration.ShallowCloneOfUnderLyingModel(), ProcessStatusPublisher, _CalibrationLog);
        }

        public ReadOnlyObservableCollection<string> CalibrationLog { get; }
        public ObservableCollection<PositionSensorCalibrationItem> SelectedItems { get; }
        public ReadOnlyObservableCollection<PositionSensorCalibrationItem> PositionSensorCalibrationItems { get; private set; }
        /// <summary>
        /// The outer try catches the empty-selection check and anything thrown during cleanup. The
        /// inner try turns a failed run into a cancelled one, so CleanUp reports it as aborted. The
        /// method returns true in every case, so failures show up only in the log.
        /// </summary>
        protected override bool PerformProcess(object arg)
        {
            try
            {
                if (!SelectedItems.Any())
                {
                    throw new Exception("No Position sensors are selected.");
                }
                var parameters = BuildParameters();
                try
                {
                    if (UsingCalibrationTool)
                    {
                        PerformPositionSensorCalibrationWithCalibrationTool(parameters);
                    }
                    else
                    {
                        PerformPositionSensorCalibration(parameters);
                    }
                    // Reached only after a normal finish; if the run throws, the items' IsRunning
                    // flags are left as they were.
                    if (parameters.CalibrationItems.Any())
                        parameters.CalibrationItems.ForEach(q => q.IsRunning = false);
                }
                catch (Exception ex)
                {
                    if (parameters != null)
                        parameters.IsCancelled = true;

                    AddEntryToCalibrationLog(ex.Message);
                }
                // The run disabled the items it took; all can be chosen again once it ends.
                _PositionSensorCalibrationItems.ToList().ForEach(q => q.IsEnabled = true);
                CleanUp(parameters);
            }
            catch (Exception ex)
            {
                AddEntryToCalibrationLog(ex.Message);
            }


            return true;
        }

        /// <summary>
        /// Calls the base CleanUp first, then logs one outcome. IsStopped is checked before
        /// IsCancelled, so when both are set the message is "stopped".
        /// </summary>
        private void CleanUp(PositionSensorCalibrationParameters parameters)
        {
            CleanUp();
            if (parameters.IsStopped)
            {
                AddEntryToCalibrationLog("Position sensor calibration stopped.");
            }
            else if (parameters.IsCancelled)
            {
                AddEntryToCalibrationLog("Position sensor calibration aborted.");
            }
            else
            {
                AddEntryToCalibrationLog("Position sensor calibration completed.");
            }
        }

        private void DoNextItem(PositionSensorCalibrationParameters parameters)
        {

            var startTime = DateTime.Now;
            // Every item gets the same start time, so items that are calibrated together share one
            // timestamp.
            parameters.CalibrationItems.ForEach(q => q.ResetItemAndRecordStartValuesAndSetAsRunning(startTime));

            // With several items the valve goes straight to position One. With one item, the
            // subprocess waits for attachment and moves to parameters.Position, which callers must
            // set beforehand.
            if (parameters.CalibrationItems.Count > 1)
            {
                parameters.AddEntryToLog("Starting Calibration of All Selected Positions");

                parameters.RotaryValveTargetPosition = ChannelPosition.One.GetDisplayName();
                parameters.AddEntryToLog($"Moving rotary valve to Position {parameters.RotaryValveTargetPosition}");
                RunStep(new MoveRotaryValve(Core, parameters), ignoreIsCancelled: false);
            }
            else
            {
                parameters.RotaryValveTargetPosition = parameters.Position.GetDisplayName();
                parameters.AddEntryToLog($"Starting Calibration of Position {parameters.Position.GetDisplayName()} Sensor");

                RunSubProcess(new WaitToAttachAndMoveToPositionSubProcess(Core), parameters, ignoreIsCancelled: false);
            }
            // Each pass raises the attempt count only of items that are not yet done, runs
            // gain/zero and then verification, and lets each item decide for itself whether it is
            // now done.
            while (!parameters.IsCancelled && parameters.CalibrationItems.Any(q => !q.IsCalibrationDone))
            {
                parameters.CalibrationItems.Where(q => !q.IsCalibrationDone).ToList().ForEach(q => q.IncrementCalibrationAttempt());
                DoInitialCalibration(parameters);
                VerifyCalibration(parameters);
                parameters.CalibrationItems.ForEach(q => q.SetCalibrationDoneStatusIfNecessary());
            }


            // End values are recorded here only for a cancelled run.
            if (parameters.IsCancelled)
            {
                parameters.CalibrationItems.ForEach(q => q.RecordEndValuesIfAborted());
            }


            // Bad-sensor and max-attempt notes go to the file only and do not appear in the
            // on-screen log.
            var badOnes = parameters.CalibrationItems.Where(q => q.IsBadSensorOrBoard).ToList();
            if (badOnes.Any())
            {
                badOnes.ForEach(q => parameters.WriteEntryToFileOnly($"Pos. {q.Position.GetDisplayName()} - Bad sensor or board detected"));
            }

            var maxAttemptsExceeded = parameters.CalibrationItems.Where(q => q.IsMaxCalibrationAttemptsExceeded).ToList();
            if (maxAttemptsExceeded.Any())
            {
                maxAttemptsExceeded.ForEach(q => parameters.WriteEntryToFileOnly($"Pos. {q.Position.GetDisplayName()} - Max Calibration Attempts exceeded"));
            }

            // The save command runs whether or not the run was cancelled.
            parameters.AddEntryToLog("Saving Calibration Settings");
            _SaveUnicardCalibrationCommand.Execute(null);
            parameters.CalibrationItems.ForEach(q => q.DisablePressureDisplayUpdates());
        }

        /// <summary>
        /// Prepares the position (close CS1200, adjust, evacuate) and then steps through the
        /// pressure targets from lowest to highest. For example, targets {200, 50, 100} are visited
        /// as 50, 100, 200. Each measured target is removed from every item's list.
        /// </summary>
        private void VerifyCalibration(PositionSensorCalibrationParameters parameters)
        {
            var itemsNotDone = parameters.CalibrationItems.Where(q => !q.IsCalibrationDone).ToList();
            if (!itemsNotDone.Any()) return;

            itemsNotDone.ForEach(q => q.Status = "Verifying Calibration...");

            itemsNotDone.ForEach(q => q.LoadPressureTargetsToDo());
            RunStep(new SetCS1200ToClosed(Core, parameters), ignoreIsCancelled: false);
            RunStep(new AdjustCS1200(Core, parameters, true), ignoreIsCancelled: false);
            RunStep(new EvacuatePosition(Core, parameters), ignoreIsCancelled: false);
            // Only the first item's target list drives the loop, so all items are measured at that
            // item's targets.
            while (itemsNotDone.First().PressureTargetsToDo.Any() && !parameters.IsCancelled)
            {
                parameters.TargetPressure = itemsNotDone.First().PressureTargetsToDo.Min();
                RunSubProcess(new GetToTargetPressureAndMeasure(Core), parameters, ignoreIsCancelled: false);
                // The target is removed by its int value; an item that lacks that value is left
                // unchanged.
                itemsNotDone.ForEach(q => q.PressureTargetsToDo.Remove((int)parameters.TargetPressure));
            }
        }

        /// <summary>
        /// Repeats gain and then zero while any item is not initially successful, up to
        /// MAX_CALIBRATION_ATTEMPTS. For example, failures on attempts 1, 2 and 3 end the loop
        /// after the third attempt. This counter is local and separate from each item's own attempt
        /// count.
        /// </summary>
        private void DoInitialCalibration(PositionSensorCalibrationParameters parameters)
        {
            int attempt = 0;
            var itemsNotDone = parameters.CalibrationItems.Where(q => !q.IsCalibrationDone).ToList();
            if (!itemsNotDone.Any()) return;
            do
            {
                attempt++;
                itemsNotDone.ForEach(q => q.Status = "Calibrating Gain...");
                RunSubProcess(new GetToAtmosphericPressureAndSetGainSubProcess(Core), parameters, ignoreIsCancelled: false);
                CalibrateZero(parameters);
            } while (itemsNotDone.Any(q => !q.IsInitialCalibrationSuccessful) && attempt < MAX_CALIBRATION_ATTEMPTS);
        }

        /// <summary>
        /// Read by PerformProcess to choose between the tool path and the one-at-a-time path.
        /// </summary>
        public bool UsingCalibrationTool
        {
            get => _UsingCalibrationTool;
            set => SetProperty(ref _UsingCalibrationTool, value);
        }
        /// <summary>
        /// Uses the same close/adjust/evacuate preparation as verification, then checks for
        /// negative pressure before setting the zero.
        /// </summary>
        private void CalibrateZero(PositionSensorCalibrationParameters parameters)
        {
            var itemsNotDone = parameters.CalibrationItems.Where(q => !q.IsCalibrationDone).ToList();
            if (!itemsNotDone.Any()) return;

            itemsNotDone.ForEach(q => q.Status = "Calibrating Zero...");
            
            

            RunStep(new SetCS1200ToClosed(Core, parameters), ignoreIsCancelled: false);
            RunStep(new AdjustCS1200(Core, parameters, true), ignoreIsCancelled: false);
            RunStep(new EvacuatePosition(Core, parameters), ignoreIsCancelled: false);
            RunStep(new CheckForNegativePressureAndAdjustZero(Core, parameters), ignoreIsCancelled: false);
            // The first not-done item's zero target is used for every item in the run.
            parameters.TargetPressure = itemsNotDone.First().ZeroTargetPressure;
            RunSubProcess(new GetToTargetPressureAndSetZeroSubProcess(Core), parameters, ignoreIsCancelled: false);
        }

        private void PerformPositionSensorCalibrationWithCalibrationTool(PositionSensorCalibrationParameters parameters)
        {
            var summaryReport = new List<string>();

            // All selected items go into one DoNextItem pass; with more than one item that pass
            // moves the valve to position One instead of waiting for attachment.
            parameters.CalibrationItems.AddRange(SelectedItems);
            // With one item DoNextItem waits for the tubing on that item's position.
            parameters.Position = SelectedItems.First().Position;
            // Only the items in this run are disabled; PerformProcess re-enables all eight
            // afterwards.
            parameters.CalibrationItems.ForEach(q => q.IsEnabled = false);
            DoNextItem(parameters);
            // One summary line per item is logged after the whole pass.
            parameters.CalibrationItems.ForEach(q => summaryReport.Add(q.ToString()));
            summaryReport.ForEach(q => parameters.AddEntryToLog(q));
        }

        /// <summary>
        /// Calibrates the selected items one at a time, in ascending ChannelPosition order.
        /// </summary>
        private void PerformPositionSensorCalibration(PositionSensorCalibrationParameters parameters)
        {
            var summaryReport = new List<string>();
            SelectedItems.ToList().ForEach(q => q.IsEnabled = false);
            _ItemsToDo.Clear();
            _ItemsToDo.AddRange(SelectedItems);
            while (_ItemsToDo.Any() && !parameters.IsCancelled)
            {
                var nextPosition = _ItemsToDo.Min(q => q.Position);
                var item = _ItemsToDo.FirstOrDefault(q => q.Position == nextPosition);
                // The list is cleared and then refilled so that each DoNextItem sees exactly one
                // item and takes the single-item attach path.
                parameters.CalibrationItems.Clear();
                parameters.CalibrationItems.Add(item ?? throw new Exception("Next Position was not found. Aborting position sensor calibration."));
                parameters.Position = item.Position;
                DoNextItem(parameters);
                summaryReport.Add(parameters.CalibrationItems.First().ToString());
                // The item is removed only after its pass. On cancellation the loop stops, and the
                // summary holds only the items that were started.
                _ItemsToDo.Remove(item);
            }

            summaryReport.ForEach(q => parameters.AddEntryToLog(q));
        }
        #endregion
    }
}
