/*
 * Holds one channel position's calibration state against the fixed pressure targets 1, 5 and 10,
 * plus the steps an outside sequence calls to tune the sensor's gain and zero. In each adjustment
 * pass the caller sets a target and collects signed errors (sensor value minus target). It
 * averages them into PsidFromTargetAverage, then steps gain or zero by an amount chosen from error
 * bands and applies it to the sensor. UpdateIsCurrentCalibrationDone ends a pass when the error is
 * small enough or the attempt count passes its limit; in the second case, the setting with the
 * lowest recorded error can be reapplied. Verification stores, for each target, the gap between a
 * supplied reading and the averaged sensor readings. The whole run is done when the mean gap is
 * within threshold, the gap spread is too wide, or calibration attempts pass their limit. Status
 * and PressureDisplay raise change notification, and PressureDisplay follows sensor Value changes
 * only while updates are enabled.
 */
namespace Norlanex.Modules.PositionSensorCalibration.Models
{
    using Belrador.SL2.Models.Base;
    using Norlanex.Infrastructure.Extensions;
    using Prism.Mvvm;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Norlanex.Infrastructure.Enums;



    public sealed class PositionSensorCalibrationItem : BindableBase
    {
        /// <summary>
        /// Upper bound on the mean of the per-target verification gaps used by
        /// IsCalibrationSuccessful; the comparison is inclusive.
        /// </summary>
        private const double AVERAGE_AGGREGATE_PSID_SUCCESS_THRESHOLD = 0.02;
        /// <summary>
        /// GetIsCurrentCalibrationDone uses strict greater-than, so a pass ends on attempts only
        /// once _Attempts reaches 6.
        /// </summary>
        private const int MAX_ATTEMPTS = 5;
        /// <summary>
        /// IsMaxCalibrationAttemptsExceeded uses strict greater-than, so it turns true on the
        /// fourth IncrementCalibrationAttempt after a reset.
        /// </summary>
        private const int MAX_CALIBRATION_ATTEMPTS = 3;
        /// <summary>
        /// A pass counts as done once the absolute rounded average error falls strictly below this.
        /// </summary>
        private const double MIN_ACCEPTABLE_PSID = 0.006;

        


        /// <summary>
        /// IncrementAttemptsIfNecessary counts an attempt only while the absolute average is below
        /// this. Passes that are far from target keep adjusting without using up attempts.
        /// </summary>
        private const double WITHIN_ATTEMPTS_RANGE_PSID = 0.02;



        private int _Attempts;


        private bool _IsCalibrationDoneDueToMaxAttemptsExceeded;
        private bool _IsEnabled;
        private bool _IsRunning;
        private string _PressureDisplay;
        private bool _PressureDisplayUpdatesEnabled;
        /// <summary>
        /// One entry per pressure target, null until SetPsidByTargetPressureReading fills it. The
        /// keys are fixed at construction, and only the values are reset.
        /// </summary>
        private Dictionary<int, double?> _PsidByTargetPressure;
        private string _Status;
        private double _TargetPressure;
        private int _TempStartGain;
        private int _TempStartZero;
        private int _CalibrationAttempts;

        
        readonly List<double> _PressureReadings = new List<double>();
        /// <summary>
        /// Keyed by the gain or zero value in force when recorded, holding that pass's absolute
        /// average error. Gain and zero passes share it, and ResetCurrentCalibration or
        /// ClearPsidByGainOrZero empties it.
        /// </summary>
        readonly Dictionary<int, double> _PsidByGainOrZero = new Dictionary<int, double>();
        readonly List<double> _PsidReadings = new List<double>();

        
        internal List<int> PressureTargetsToDo { get; } = new List<int>();
        
        /// <summary>
        /// The single target list: it seeds PressureTargetsToDo and the keys of
        /// _PsidByTargetPressure, and its minimum is ZeroTargetPressure.
        /// </summary>
        private ReadOnlyCollection<int> _PressureTargets { get; } = new List<int>() { 1, 5, 10 }.AsReadOnly();

        internal PositionSensorCalibrationItem(ChannelPosition position, ICalibration<double> sensor)
        {
            Position = position;
            Sensor = sensor;

            IsEnabled = true;

            PressureDisplay = "";

            CreatePsidByTargetPressureDictionary();

            // This subscription keeps PressureDisplay current while display updates are enabled.
            Sensor.PropertyChanged += Sensor_PropertyChanged;
        }

        public string DisplayName => $"Position {Position.GetDisplayName()}";

        public bool DoAllTargetPressuresHaveAPsidReading
        {
            get
            {
                var missingTargetPressureReadings = _PsidByTargetPressure.Values.Any(q => !q.HasValue);

                if (missingTargetPressureReadings)
                    return false;

                return true;
            }
        }

        public int EndGain { get; set; }

        public DateTime EndTime { get; set; }

        public int EndZero { get; set; }

        public bool IsMaxCalibrationAttemptsExceeded
        {
            get
            {
                return _CalibrationAttempts > MAX_CALIBRATION_ATTEMPTS;
            }
        }

        public void IncrementCalibrationAttempt()
        {
            _CalibrationAttempts++;
        }

        private void ResetCalibrationAttempts()
        {
            _CalibrationAttempts = 0;
        }

        public int GainAmountChanged { get; private set; }

        

        public bool IsBadSensorOrBoard
        {
            get
            {
                //If sensor has gone over maximum threshold, flag as a bad sensor or board

                if (!DoAllTargetPressuresHaveAPsidReading)
                    return false;

                // Ordering by key makes the first entry the lowest target and the last the
                // highest; for example, gaps of 0.1 at 1 and 0.7 at 10 differ by 0.6, which is
                // over 0.5, so this returns true.
                var psidsByPressure = _PsidByTargetPressure.OrderBy(q => q.Key).ToList();

                var min = psidsByPressure.First().Value;

                var max = psidsByPressure.Last().Value;

                // .Value cannot be null here, because the guard above requires every target to
                // have a reading.
                if (Math.Abs(min.Value - max.Value) > 0.5)
                {
                    return true;
                }

                

                return false;
            }
        }

        public bool IsCalibrationDone
        {
            get
            {
                if (IsCalibrationSuccessful)
                    return true;

                if (IsBadSensorOrBoard)
                    return true;

                if (IsMaxCalibrationAttemptsExceeded)
                    return true;

                return false;
            }
        }

        public bool IsCalibrationSuccessful
        {
            get
            {
                if (!DoAllTargetPressuresHaveAPsidReading)
                    return false;

                // For example, gaps of 0.01, 0.02 and 0.03 average 0.02, which passes because the
                // comparison is inclusive.
                if (VerificationPsidAverage <= AVERAGE_AGGREGATE_PSID_SUCCESS_THRESHOLD)
                    return true;

                return false;
            }
        }

        public bool IsCurrentCalibrationDone { get; private set; }

        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set { SetProperty(ref _IsEnabled, value); }
        }

        public bool IsInitialCalibrationSuccessful
        {
            get
            {
                // Uses the distances set by SetGainAmountChanged and SetZeroAmountChanged: gain
                // may have moved at most 1 and zero at most 2 from their temporary start values.
                if (GainAmountChanged > 1)
                    return false;

                if (ZeroAmountChanged > 2)
                    return false;

                return true;
            }
        }

        public bool IsRunning
        {
            get { return _IsRunning; }
            set { SetProperty(ref _IsRunning, value); }
        }

        public ChannelPosition Position { get; }

        public string PressureDisplay
        {
            get { return _PressureDisplay; }
            private set { SetProperty(ref _PressureDisplay, value); }
        }

        
        public double PressureReadingAverage { get; private set; }

        

       

        public double PsidFromTargetAverage { get; private set; }

        
        public ICalibration<double> Sensor { get; }

        public int StartGain { get; set; }

        public DateTime StartTime { get; set; }

        public int StartZero { get; set; }

        public string Status
        {
            get { return _Status; }
            set { SetProperty(ref _Status, value); }
        }

        public double? VerificationPsidAverage
        {
            get
            {
                // Null while any target still lacks a reading, so callers only get an average
                // across all three targets.
                if (DoAllTargetPressuresHaveAPsidReading)
                    return _PsidByTargetPressure.Values.Average();

                return null;
            }
        }

        public int ZeroAmountChanged { get; private set; }

        public int ZeroTargetPressure
        {
            get { return _PressureTargets.Min(); }
        }

        

        public void AddPressureReading()
        {
           // Samples the live sensor value; SetPressureReadingAverageAndClearReadings later
           // averages and clears these samples.
           _PressureReadings.Add(Sensor.Value);
        }

        public void AddPsidReading()
        {
            // A signed error against the value last passed to SetTargetPressure; it is positive
            // when the sensor reads above the target.
            _PsidReadings.Add(GetPsidFromTarget());
        }

        public void CalculateAndApplyNewGain()
        {
            var newGain = GetNewGain();
            
            Sensor.Gain.Setpoint = newGain;
            Sensor.Gain.ApplySetpoint();

        }

        public void CalculateAndApplyNewZero()
        {
            var newZero = GetNewZero();

            Sensor.Zero.Setpoint = newZero;
            Sensor.Zero.ApplySetpoint();
        }

        public void ClearAttempts()
        {
            _Attempts = 0;
        }

        public void ClearPsidByGainOrZero()
        {
            _PsidByGainOrZero.Clear();
        }

        public void ClearPsidReadings()
        {
            _PsidReadings.Clear();
        }


        public void DisablePressureDisplayUpdates()
        {
            _PressureDisplayUpdatesEnabled = false;
            // Refreshing at once blanks the display when disabling and shows the current value
            // when enabling, instead of waiting for the next sensor change.
            PressureDisplay = GetPressureDisplay();
        }

        public void EnablePressureDisplayUpdates()
        {
            _PressureDisplayUpdatesEnabled = true;
            PressureDisplay = GetPressureDisplay();
        }

        public void IncrementAttemptsIfNecessary()
        {
            
            // Reads the rounded average, so SetPsidFromTargetAverage has to run first for the
            // current readings to count.
            if (Math.Abs(PsidFromTargetAverage) < WITHIN_ATTEMPTS_RANGE_PSID)
                _Attempts++;
        }

        public void LoadPressureTargetsToDo()
        {
            ResetPressureTargetsToDo();
            PressureTargetsToDo.AddRange(_PressureTargets);
        }

        public void RecordPsidByGainValue()
        {
            var gainValue = Sensor.Gain.Value;

            var psidFromTarget = Math.Abs(PsidFromTargetAverage);

            // Recording the same setting again overwrites its error, so each distinct gain or zero
            // keeps only its latest error.
            if (_PsidByGainOrZero.ContainsKey(gainValue))
            {
                _PsidByGainOrZero[gainValue] = psidFromTarget;
            }
            else
            {
                _PsidByGainOrZero.Add(gainValue, psidFromTarget);
            }

        }

        public void RecordPsidByZeroValue()
        {
            var zeroValue = Sensor.Zero.Value;

            var psidFromTarget = Math.Abs(PsidFromTargetAverage);

            if (_PsidByGainOrZero.ContainsKey(zeroValue))
            {
                _PsidByGainOrZero[zeroValue] = psidFromTarget;
            }
            else
            {
                _PsidByGainOrZero.Add(zeroValue, psidFromTarget);
            }
        }

        private void RecordStartValues(DateTime startTime)
        {
            StartGain = Sensor.Gain.Value;
            StartZero = Sensor.Zero.Value;

            StartTime = startTime;
        }

        public void ResetItemAndRecordStartValuesAndSetAsRunning(DateTime startTime)
        {
            EnablePressureDisplayUpdates();

            IsRunning = true;

            Status = "Calibration Running";

            // Clears verification gaps and the calibration attempt count for a new run; _Attempts
            // and the per-setting error record are cleared separately by ResetCurrentCalibration.
            ResetPsidByTargetPressure();

            ResetCalibrationAttempts();

            RecordStartValues(startTime);
        }

        public void ResetCurrentCalibration()
        {
            ResetIsCurrentCalibrationDone();

            ClearAttempts();

            ClearPsidByGainOrZero();

            ClearPsidReadings();

        }

        public void SetAndApplyGainWithLowestPsidIfMaxAttemptsExceeded()
        {
            // Acts only when the last UpdateIsCurrentCalibrationDone ended the pass on attempts.
            // It then reapplies the recorded setting with the smallest error, taking the first one
            // enumerated on a tie.
            if (!_IsCalibrationDoneDueToMaxAttemptsExceeded)
                return;

            if (!_PsidByGainOrZero.Any())
                return;

            var lowestPsid = _PsidByGainOrZero.Values.Min();

            var gainValue = _PsidByGainOrZero.FirstOrDefault(q => q.Value == lowestPsid).Key;

            Sensor.Gain.Setpoint = gainValue;
            Sensor.Gain.ApplySetpoint();

        }

        public void SetAndApplyZeroWithLowestPsidIfMaxAttemptsExceeded()
        {
            // Same selection as the gain counterpart, with the chosen key applied as the zero
            // setpoint.
            if (!_IsCalibrationDoneDueToMaxAttemptsExceeded)
                return;

            if (!_PsidByGainOrZero.Any())
                return;

            var lowestPsid = _PsidByGainOrZero.Values.Min();

            var gainValue = _PsidByGainOrZero.FirstOrDefault(q => q.Value == lowestPsid).Key;

            Sensor.Zero.Setpoint = gainValue;
            Sensor.Zero.ApplySetpoint();
        }

        public void SetCalibrationDoneStatusIfNecessary()
        {
            if (!IsCalibrationDone)
                return;

            // Final gain, zero and time are captured here only when the run is done;
            // RecordEndValuesIfAborted covers runs that are not done.
            EndGain = Sensor.Gain.Value;
            EndZero = Sensor.Zero.Value;
            EndTime = DateTime.Now;

            DisablePressureDisplayUpdates();
            SetCalibrationSuccessStatus();

            IsRunning = false;
        }

        public void RecordEndValuesIfAborted()
        {
            // Any run that is not done by the time this is called is reported as aborted, with the
            // current gain, zero and time as end values.
            if (IsCalibrationDone)
                return;

            //Assume aborted, 
            EndGain = Sensor.Gain.Value;
            EndZero = Sensor.Zero.Value;
            EndTime = DateTime.Now;
            IsRunning = false;
            Status = "Calibration aborted";
        }

        public void SetGainAmountChanged()
        {
            // Absolute distance from the value captured by SetTempStartGain; for example, a start
            // of 500 and a current value of 498 give 2.
            GainAmountChanged = Math.Abs(_TempStartGain - Sensor.Gain.Value);
        }

        public void SetGainCalibrationCompletedStatus()
        {
            if (IsCurrentCalibrationDone)
            {
                Status = "Gain Calibration Finished";
            }
            else
            {
                Status = "Calibrating Gain...";
            }
        }

        public void SetPressureReadingAverageAndClearReadings()
        {
            // At least one AddPressureReading call is needed first, because Average throws
            // InvalidOperationException on an empty list.
            PressureReadingAverage = _PressureReadings.Average();
            _PressureReadings.Clear();

        }

        public void SetPsidByTargetPressureReading(int targetPressure, double fpPressureReading)
        {
            // Stores the unsigned gap between the supplied reading and the averaged sensor
            // reading; for example, 5.03 against 5.00 gives about 0.03.
            _PsidByTargetPressure[targetPressure] = Math.Abs(fpPressureReading - PressureReadingAverage);

        }

        public void SetPsidFromTargetAverage()
        {
            // Rounding to three places means an average of 0.0054 becomes 0.005, which is below
            // MIN_ACCEPTABLE_PSID. As with pressure readings, an empty list throws.
            PsidFromTargetAverage = Math.Round(_PsidReadings.Average(), 3);
        }

        public void SetTargetPressure(double targetPressure)
        {
            _TargetPressure = targetPressure;
        }

        public void SetTempStartGain()
        {
            _TempStartGain = Sensor.Gain.Value;
        }

        public void SetTempStartZero()
        {
            _TempStartZero = Sensor.Zero.Value;
        }

        public void SetZeroAmountChanged()
        {
            ZeroAmountChanged = Math.Abs(_TempStartZero - Sensor.Zero.Value);
        }

        public void SetZeroCalibrationCompletedStatus()
        {
            if (IsCurrentCalibrationDone)
            {
                Status = "Zero Calibration Finished";
            }
            else
            {
                Status = "Calibrating Zero...";
            }
        }


        public override string ToString()
        {
            var duration = EndTime - StartTime;

            var successString = IsCalibrationSuccessful ? "Calibration Successful" : IsCalibrationDone ? "Calibration Failed" : "Calibration Aborted";

            var durationString = $"{duration.Hours.ToString()} hr {duration.Minutes.ToString()} min {duration.Seconds.ToString()} sec";
            // Reports success, failure or an aborted run; an unset psid average prints as
            // 0.000.
            return $"{DisplayName} {successString} - Avg. Psid: {VerificationPsidAverage.GetValueOrDefault().ToString("N3")} Start: {StartTime.ToString()} End: {EndTime.ToString()} Duration: {durationString} Start Gain: {StartGain.ToString()} End Gain: {EndGain.ToString()} Start Zero: {StartZero.ToString()} End Zero: {EndZero.ToString()}";
        }

        public void UpdateIsCurrentCalibrationDone()
        {
            // This also sets _IsCalibrationDoneDueToMaxAttemptsExceeded, which the lowest-error
            // reapply methods check.
            IsCurrentCalibrationDone = GetIsCurrentCalibrationDone();
        }

        private void CreatePsidByTargetPressureDictionary()
        {
            _PsidByTargetPressure = new Dictionary<int, double?>();

            foreach (var target in _PressureTargets)
            {
                _PsidByTargetPressure.Add(target, null);
            }
        }

        private int GetGainAdjustmentInterval()
        {
            var psid = Math.Abs(PsidFromTargetAverage);
            // Bands by absolute error: for example, 0.3 gives a step of 10, 0.07 gives 2 and 0.04
            // gives 1.
            if (psid > 5d)
                return 200;

            if (psid > 1d)
                return 100;

            if (psid > 0.5)
                return 50;

            if (psid > 0.1)
                return 10;

            if (psid > 0.05)
                return 2;

            return 1;
        }

        private bool GetIsCurrentCalibrationDone()
        {
            // The attempt limit is checked before the error, so a pass at the limit is flagged as
            // ended on attempts even when its error is also acceptable.
            if(_Attempts > MAX_ATTEMPTS)
            {
                _IsCalibrationDoneDueToMaxAttemptsExceeded = true;
                return true;
            }

            _IsCalibrationDoneDueToMaxAttemptsExceeded = false;



            if (Math.Abs(PsidFromTargetAverage) < MIN_ACCEPTABLE_PSID)
                return true;


            return false;
        }

        private int GetNewGain()
        {
            var offsetToAdd = GetGainAdjustmentInterval();

            
            var adjustPlus = false;
            
            // Gain moves against the error sign: a negative error raises gain and any other error
            // lowers it. For example, an error of -0.3 with gain 500 gives 510.
            if (PsidFromTargetAverage < 0)
                adjustPlus = true;

            
            if (adjustPlus)
                return Sensor.Gain.Value + offsetToAdd;

            return Sensor.Gain.Value - offsetToAdd;
        }

        private int GetNewZero()
        {
            var offsetToAdd = GetZeroAdjustmentInterval();

            // Zero moves with the error sign, the opposite of gain, and an error of exactly 0
            // steps upward. For example, +0.07 with zero 100 gives 108.
            var adjustPlus = true;
            if (PsidFromTargetAverage < 0)
                adjustPlus = false;

            if (adjustPlus)
                return Sensor.Zero.Value + offsetToAdd;

            return Sensor.Zero.Value - offsetToAdd;
        }

        private string GetPressureDisplay()
        {
            if (_PressureDisplayUpdatesEnabled)
                return Sensor.Value.ToString("N2");

            return "";

        }

        private double GetPsidFromTarget()
        {
            return (Sensor.Value - _TargetPressure);
        }

        private int GetZeroAdjustmentInterval()
        {
            var psid = Math.Abs(PsidFromTargetAverage);
            // Matches the gain bands above 0.5, then uses steps of its own: 0.3 gives 20, 0.07
            // gives 8, 0.03 gives 4 and anything at or below 0.02 gives 1.
            if (psid > 5d)
                return 200;

            if (psid > 1d)
                return 100;

            if (psid > 0.5)
                return 50;

            if (psid > 0.1)
                return 20;

            if (psid > 0.05)
                return 8;

            if (psid > 0.02)
                return 4;

            return 1;
        }

        private void ResetIsCurrentCalibrationDone()
        {
            IsCurrentCalibrationDone = false;
        }

        private void ResetPressureTargetsToDo()
        {
            PressureTargetsToDo.Clear();
        }

        private void ResetPsidByTargetPressure()
        {
            // Copying the keys first avoids changing the dictionary while enumerating its own key
            // collection.
            var keys = new List<int>(_PsidByTargetPressure.Keys);

            foreach (var key in keys)
            {
                _PsidByTargetPressure[key] = null;
            }
        }

        private void Sensor_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only Value changes refresh the text; GetPressureDisplay returns an empty string
            // while updates are disabled.
            if (e.PropertyName == nameof(Sensor.Value))
                PressureDisplay = GetPressureDisplay();
        }

        private void SetCalibrationSuccessStatus()
        {
            Status = "Calibration Completed";
        }
    }
}
