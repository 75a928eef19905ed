/*
 * Holds the shared state of a position-sensor calibration run on channel one and records its
 * progress in two places: a bound string collection capped at 15 entries, and timestamped lines
 * appended to a text file in the logs directory. AddEntryToLog writes to both, while
 * WriteEntryToFileOnly writes only to the file. Both end in WriteToCalibrationLog, which
 * serialises file access on its own lock. The collection comes from the caller and is locked
 * through its SyncRoot, so other code that touches it must take the same lock.
 */
using Belrador.Common.Modules.Process;
using Norlanex.Infrastructure.Enums;
using Norlanex.Models.Core;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Infrastructure.Process.Parameters;
using Norlanex.Modules.PositionSensorCalibration.Models;
using Belrador.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Norlanex.Modules.PositionSensorCalibration.Process
{
    internal sealed class PositionSensorCalibrationParameters : ProcessParametersBase
    {

        /// <summary>
        /// Supplied by the caller; this class only trims and appends to it.
        /// </summary>
        private readonly ObservableCollection<string> _CalibrationLog;

        internal List<PositionSensorCalibrationItem> CalibrationItems { get; } = new List<PositionSensorCalibrationItem>();
        internal PositionSensorCalibrationParameters(IConfiguration configuration, IProcessStatusPublisher processStatusPublisher, ObservableCollection<String> calibrationLog)
            : base(configuration, Channel.One, processStatusPublisher)
        {
            _CalibrationLog = calibrationLog;
            // Records where the oldest entry sits so the first trim removes it; on an empty log
            // the index keeps its default of zero.
            string firstItem = _CalibrationLog.FirstOrDefault();
            if (firstItem != null)
                _FirstItemIndex = _CalibrationLog.IndexOf(firstItem);
        }
        internal double? ActualAtmosphericPsia { get; set; }
        internal bool CurrentPositionIsNoFlow { get; set; }
        internal double FPPressureReading { get; set; }
        internal int? IncreasePressurePosition { get; set; }
        internal bool IsAtTargetPressure { get; set; }
        internal bool IsPressureIncreasing { get; set; }
        internal bool IsTargetPressureAtmosphere { get; set; }
        internal int? StopFlowPosition { get; set; }
        internal double TargetPressure { get; set; }
        internal double TargetPsiPerMinute { get; set; }
        int _FirstItemIndex;
        readonly object _FileWriteLock = new object();
        /// <summary>
        /// Built by plain concatenation, so the logs path must end with a directory separator.
        /// </summary>
        readonly string _LogPath = Norlanex.Infrastructure.Directories.Paths.Current.Logs+ "PositionSensorCalibrationLog.txt";
        internal void AddEntryToLog(string text)
        {
            // The process registers the log's SyncRoot as its lock for the WPF binding.
            lock (((System.Collections.ICollection)_CalibrationLog).SyncRoot)
            {
                // Once the log holds 15 entries, each add removes the oldest before appending, so
                // a 16th entry leaves 14 and then 15 again.
                if (_CalibrationLog.Count()>=15)
                {
                    _CalibrationLog.RemoveAt(_FirstItemIndex);
                    // Finds the new oldest entry for the next trim.
                    string firstItem = _CalibrationLog.FirstOrDefault();
                    if (firstItem != null)
                        _FirstItemIndex = _CalibrationLog.IndexOf(firstItem);
                }
                _CalibrationLog.Add(text);
            }
            // Runs after the collection lock is released, so the SyncRoot lock and the file lock
            // are never held at the same time.
            string message = string.Format("{0} - {1}", DateTime.Now.ToString(), text);
            WriteToCalibrationLog(message);
        }

        internal void WriteEntryToFileOnly(string text)
        {
            // Uses the same timestamped format as AddEntryToLog but leaves the on-screen
            // collection untouched.
            string message = string.Format("{0} - {1}", DateTime.Now.ToString(), text);
            WriteToCalibrationLog(message);
        }
        private void WriteToCalibrationLog(string message)
        {
            // Serialises appends so that lines from concurrent callers are written one whole line
            // at a time.
            lock (_FileWriteLock)
            {
                try
                {
                    // Opens the file in append mode, creating it if it is missing, and disposes it
                    // after each line.
                    using (System.IO.StreamWriter file = new System.IO.StreamWriter(_LogPath, true))
                    {
                        file.WriteLine(message);
                    }
                }
                catch (Exception ex)
                {
                    // Log the exception, but don't crash calibration
                    DebugLog.WriteToLog(Norlanex.Infrastructure.Directories.Paths.Current.Logs, ex, "");
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                    System.Diagnostics.Trace.WriteLine(ex.StackTrace);

                }
            }
        }
    }
}
