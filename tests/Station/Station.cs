/*
 * Builds an instrument for tests from the program's own factories, reaching internal types and
 * members by name through R. Station's constructor first runs the optional configure callback on
 * Config, then fills InstrumentParameters with fixed comports and calibration. Only then does it
 * call the factories, so changes made in configure reach them. Instrument and channel cores are
 * allocated without running their constructors, and only the members their code reads are set.
 * RunStep and MoveCS1200 run process steps against one parameters object, whose IsCancelled and
 * IsStopped flags carry each step's outcome on to the next.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Serialization;
using System.Threading;
using Belrador.Common.Enums;
using Belrador.Common.Modules.ApplicationStatus.Publishers;
using Belrador.Common.Modules.Timers;
using Belrador.SL2.Controllers;
using BelradorFP.Enums;
using Norlanex.Infrastructure.Enums;
using Norlanex.Models.Instruments;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.Models.LeakCheck;
using Norlanex.Modules.FPCalibration.Models;
using Norlanex.Modules.StepLog.Models;
using Prism.Events;
using Xunit;

namespace Belrador.Tests.Station
{
    /// <summary>Reaches Norlanex's internal types by name.</summary>
    internal static class R
    {
        /// <summary>
        /// Non-public and static members are included, and every lookup below adds DeclaredOnly and
        /// walks the type hierarchy. That way private members declared on base classes are found
        /// too, which a single lookup on the derived type would miss.
        /// </summary>
        private const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        internal static readonly Assembly Norlanex = typeof(E1900FlowProfessor).Assembly;

        /// <summary>
        /// Names are given without the "Norlanex." prefix; throwOnError makes a misspelled name
        /// throw instead of returning null.
        /// </summary>
        internal static Type T(string name) => Norlanex.GetType("Norlanex." + name, true);

        /// <summary>
        /// The constructor is chosen by the arguments' runtime types and may be non-public; Unwrap
        /// makes the constructor's own exception reach the test.
        /// </summary>
        internal static object New(string type, params object[] args) => Unwrap(() => Activator.CreateInstance(T(type), ALL, null, args, null));

        /// <summary>Calls an instance method, or a static one when target is a type name.</summary>
        internal static object Call(object target, string method, params object[] args)
        {
            // A Type or a type name means a static call with a null instance; any other object is
            // the instance, searched from its runtime type.
            var type = target as Type ?? (target is string s ? T(s) : target.GetType());
            var instance = target is Type || target is string ? null : target;
            // Methods are matched by name, argument count, and each argument being an instance of
            // its parameter type, with null matching any parameter. Boxed values match, so passing
            // true matches a bool parameter. The most derived type's match comes first, and when
            // nothing matches, First throws InvalidOperationException.
            var candidates = Hierarchy(type).SelectMany(t => t.GetMethods(ALL | BindingFlags.DeclaredOnly))
                .Where(m => m.Name == method && m.GetParameters().Length == args.Length
                    && m.GetParameters().Zip(args, (p, a) => a == null || p.ParameterType.IsInstanceOfType(a)).All(q => q));
            return Unwrap(() => candidates.First().Invoke(instance, args));
        }

        internal static object Get(object o, string name)
        {
            // Within each type, from the runtime type up, a property is tried before a field, so
            // the nearest declaring type wins.
            foreach (var t in Hierarchy(o.GetType()))
            {
                var p = t.GetProperty(name, ALL | BindingFlags.DeclaredOnly);
                if (p != null) { return p.GetValue(o); }
                var f = t.GetField(name, ALL | BindingFlags.DeclaredOnly);
                if (f != null) { return f.GetValue(o); }
            }
            throw new MissingMemberException(o.GetType().Name, name);
        }

        /// <summary>
        /// The cast unboxes, so T must be the member's exact type: a double property read as int
        /// throws InvalidCastException.
        /// </summary>
        internal static T Get<T>(object o, string name) => (T)Get(o, name);

        /// <summary>Sets a property through its setter, or the field behind it when it has none.</summary>
        internal static void Set(object o, string name, object value)
        {
            foreach (var t in Hierarchy(o.GetType()))
            {
                // GetSetMethod(true) also returns private setters. A get-only auto-property has
                // none, so the next step writes its backing field, named <Name>k__BackingField,
                // and otherwise a field with the given name, such as _Instrument1900.
                var setter = t.GetProperty(name, ALL | BindingFlags.DeclaredOnly)?.GetSetMethod(true);
                if (setter != null) { setter.Invoke(o, new[] { value }); return; }
                var f = t.GetField($"<{name}>k__BackingField", ALL | BindingFlags.DeclaredOnly) ?? t.GetField(name, ALL | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(o, value); return; }
            }
            throw new MissingMemberException(o.GetType().Name, name);
        }

        /// <summary>
        /// Yields the type itself first, then each base type up to object, lazily, so lookups stop
        /// at the first hit.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Type> Hierarchy(Type t)
        {
            for (; t != null; t = t.BaseType) { yield return t; }
        }

        /// <summary>
        /// Reflection wraps exceptions from invoked code in TargetInvocationException; the inner
        /// one is rethrown with its original stack trace so assertions and failures show the real
        /// error.
        /// </summary>
        private static object Unwrap(Func<object> f)
        {
            try { return f(); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }
    }

    /// <summary>
    /// Settable configuration for one channel. Its defaults are what every test channel starts with
    /// unless configure changes them; StartTests expects 30000 max steps on channel one.
    /// FormattedCalibratedFlowRate turns 50 into "50.00".
    /// </summary>
    public sealed class ChannelConfig : IChannelConfiguration
    {
        public double AutoSampleIntervalDuration { get; set; }
        public UnitOfTime AutoSampleIntervalUnitOfTime { get; set; }
        public DateTime AutoSampleStartTime { get; set; }
        public double CalibratedFlowRateCCMin { get; set; } = 50;
        public Channel Channel { get; set; }
        public int MaxStepPosition { get; set; } = 30000;
        public double CustomSampleVolumeML { get; set; }
        public double CustomTargetVacuumRemainingInHg { get; set; }
        public int DefaultSampleDurationMins { get; set; } = 60;
        public EndPressureTargets EndPressureTarget { get; set; }
        public double FlowRangeMax { get; set; }
        public double FlowRangeMin { get; set; }
        public bool EnableContinuousSampling { get; set; }
        public string FormattedCalibratedFlowRate => CalibratedFlowRateCCMin.ToString("N2");
        public bool IsAutoSampleIntervalEnabled { get; set; }
        public bool IsEnabled { get; set; } = true;
        public bool IsGrabSampleModeEnabled { get; set; }
        public bool IsVerifyPositiveOffEnabled { get; set; }
        public double MaxAllowedStartPsia { get; set; } = 5;
        public double MaxEndPsia { get; set; } = 14;
        public double MinEndPsia { get; set; } = 10;
        public NumberOfPositions NumberOfPositions { get; set; } = NumberOfPositions.One;
        public double PostFlushDurationMins { get; set; }
        public double PreFlushDurationMins { get; set; }
        public RestrictorTypes Restrictor { get; set; } = RestrictorTypes.Coarse;
        public VolumeTypes SampleVolume { get; set; } = VolumeTypes.Canister6L;
        public bool StopSampleAtTargetPressure { get; set; }
        public double TargetEndPsia { get; set; } = 12;
        public TargetVacuumTypes TargetVacuumValue { get; set; }
        public bool UsesPositionPressureSensors { get; set; }
        public bool UsesRotaryValve { get; set; }
    }

    /// <summary>
    /// A leak check duration of 0.02 minutes is 1.2 seconds, so leak check steps finish quickly in
    /// tests.
    /// </summary>
    public sealed class LeakCheckConfig : ILeakCheckConfiguration
    {
        public double LeakCheckDurationMinutes { get; set; } = 0.02;
        public double MaxLeakRatePsidPerMinute { get; set; } = 0.5;
        public double MaxLeakStartPsia { get; set; } = 5;
        public bool RetryFailedLeakChecks { get; set; }
        public bool UseStepByStepGuide { get; set; }
    }

    /// <summary>What the configuration file holds: two channels of one position each.</summary>
    public sealed class Config : IConfiguration
    {
        /// <summary>
        /// The channel objects are get-only, so tests change their settings in place. The interface
        /// properties below return these same objects, so code reading through IConfiguration sees
        /// those changes.
        /// </summary>
        public ChannelConfig CH1 { get; } = new ChannelConfig { Channel = Channel.One };
        public ChannelConfig CH2 { get; } = new ChannelConfig { Channel = Channel.Two };
        public LeakCheckConfig LeakCheck { get; } = new LeakCheckConfig();
        public NumberOfChannels NumberOfChannels { get; set; } = NumberOfChannels.Two;
        public string SerialNumber { get; set; } = "1900-7";
        public string SiteName { get; set; }
        public bool IsDataLoggerEnabled { get; set; }
        public RestrictorAssembly RestrictorAssembly { get; set; } = RestrictorAssembly.Traditional;
        public bool EnableSamplingLog { get; set; }
        public bool EnableCSVExport { get; set; }
        public string CSVExportPath { get; set; }
        public string CSVExportFolderPath { get; set; }
        public string CSVExportFileName { get; set; }
        public bool KeepCanisterIdOnSequenceItemClear { get; set; }
        public bool AbortSampleOnMotorStall { get; set; }
        public bool IsFPResetDisplayEnabled { get; set; }
        public bool UsesRotaryValve { get; set; }
        public IChannelConfiguration Channel1Configuration => CH1;
        public IChannelConfiguration Channel2Configuration => CH2;
        public ILeakCheckConfiguration LeakCheckConfiguration => LeakCheck;
    }

    /// <summary>
    /// The instrument from its own factories: the interface card model (no board: comport 0), both
    /// flow controllers over the link stand-in with their step log items, the channel-active
    /// outputs. Instrument's and CoreChannel's constructors build WPF view models, so those two are
    /// allocated without them and given the parts their members read; steps copy a channel core.
    /// </summary>
    internal sealed class Station
    {
        /// <summary>
        /// Given to FPCalibration.AtmospherePsia below; StartTests expects each flow controller to
        /// report this value.
        /// </summary>
        internal const double ATMOSPHERE = 14.7;

        internal Station(string folder, Action<Config> configure = null)
        {
            Folder = folder;
            configure?.Invoke(Config);
            // Each channel gets a different gain and zero (1000/3 and 1010/5), so a test can tell
            // which calibration a controller received.
            FPCalibration = new FPCalibration
            {
                AtmospherePsia = ATMOSPHERE,
                FP1Calibration = new FPCalibrationItem { Channel = Channel.One, Gain = 1000, Zero = 3 },
                FP2Calibration = new FPCalibrationItem { Channel = Channel.Two, Gain = 1010, Zero = 5 }
            };
            Parameters = new InstrumentParameters();
            // Ports 1 and 2 are set here directly, in place of the lookup that
            // InstrumentParametersFactory would do.
            var comports = R.New("Infrastructure.Models.Comports");
            R.Set(comports, "FP1Comport", (byte)1);
            R.Set(comports, "FP2Comport", (byte)2);
            // These setters may be non-public; R.Set writes the backing field when there is no
            // setter. All of them must be in place before the factory calls below read Parameters.
            R.Set(Parameters, "EventAggregator", EventAggregator);
            R.Set(Parameters, "Configuration", Config);
            R.Set(Parameters, "Comports", comports);
            R.Set(Parameters, "FPCalibration", FPCalibration);
            R.Set(Parameters, "SerialNumber", "E1900H-TEST");
            // Calibration, settings and log directories end with a slash inside the test's folder,
            // so anything the interface card model writes stays there.
            R.Set(Parameters, "UnicardParameters", new UnicardControllerParameters
            {
                BoardNumber = 20, EventAggregator = EventAggregator, Map = (Belrador.SL2.Models.Base.MapBase)R.New("Models.Instruments.Map"),
                CalibrationDirectory = folder + "/", SettingsDirectory = folder + "/", LogDirectory = folder + "/"
            });

            // Instrument1900 is created first because ChannelActiveVoltageOutput is constructed
            // from it.
            Instrument1900 = R.Call("Models.Instruments.Instrument1900Factory", "Create", Parameters);
            // No constructor runs, so every field stays null or zero except the ones set on the
            // next lines; a member reading anything else would see null.
            Instrument = FormatterServices.GetUninitializedObject(R.T("Models.Instruments.Instrument"));
            R.Set(Instrument, "_Instrument1900", Instrument1900);
            R.Set(Instrument, "ChannelActiveVoltageOutput", R.New("Infrastructure.Models.ChannelActiveVoltageOutput", Instrument1900));
            // Each controller is created from the completed Parameters and its step log item,
            // which carries the channel and a calibrated step position of 10000.
            FP1 = NewFlowProfessor(StepLog1);
            FP2 = NewFlowProfessor(StepLog2);
            R.Set(Instrument, "FlowProfessor1", FP1);
            R.Set(Instrument, "FlowProfessor2", FP2);
        }

        internal string Folder { get; }
        /// <summary>
        /// Property initializers run before the constructor body, so EventAggregator, Config and
        /// both step logs already exist when the constructor uses them.
        /// </summary>
        internal EventAggregator EventAggregator { get; } = new EventAggregator();
        internal Config Config { get; } = new Config();
        internal FPCalibration FPCalibration { get; }
        internal InstrumentParameters Parameters { get; }
        internal object Instrument1900 { get; }
        internal object Instrument { get; }
        internal StepLogItem StepLog1 { get; } = new StepLogItem { Channel = Channel.One, CalibratedStepPosition = 10000 };
        internal StepLogItem StepLog2 { get; } = new StepLogItem { Channel = Channel.Two, CalibratedStepPosition = 10000 };
        internal E1900FlowProfessor FP1 { get; }
        internal E1900FlowProfessor FP2 { get; }

        /// <summary>
        /// Any channel other than Channel.One maps to FP2.
        /// </summary>
        internal E1900FlowProfessor FlowProfessor(Channel channel) => channel == Channel.One ? FP1 : FP2;

        /// <summary>The board's pressure reading, as the vacuum source or the canister leaves it.</summary>
        internal void SetPsia(Channel channel, double psia) => R.Set(FlowProfessor(channel), "Psia", psia);

        /// <summary>A channel core as CoreChannelBase sets one up; the flow controller's link starts.</summary>
        internal object Core(Channel channel)
        {
            // Allocated without a constructor, like Instrument; ChannelId is the channel enum's
            // numeric value as a byte, and ChannelName uses the same "1"/"2" as Publisher.
            var core = FormatterServices.GetUninitializedObject(R.T("Models.Core.CoreChannel"));
            var pressure = R.New("Infrastructure.Models.ChannelPressure", EventAggregator, Instrument, channel, false);
            R.Set(core, "_Instrument", Instrument);
            R.Set(core, "EventAggregator", EventAggregator);
            R.Set(core, "Channel", channel);
            R.Set(core, "ChannelName", channel == Channel.One ? "1" : "2");
            R.Set(core, "ChannelId", (byte)channel);
            R.Set(core, "LogDirectory", Folder + "/");
            R.Set(core, "ChannelPressure", pressure);
            R.Set(core, "SoftwareVersion", "1.0");
            // The link is started and refreshed, then the test waits up to 5000 ms for
            // ChannelPressure to report a positive atmosphere. A timeout fails the assertion, so
            // callers only get a core whose pressure has been read.
            FlowProfessor(channel).StartCommunication();
            FlowProfessor(channel).Refresh();
            Assert.True(SpinWait.SpinUntil(() => R.Get<double>(pressure, "AtmospherePsia") > 0, 5000));
            return core;
        }

        /// <summary>
        /// The channel name passed here matches the ChannelName given to cores, "1" or "2".
        /// </summary>
        internal ProcessStatusPublisher Publisher(Channel channel, string process) =>
            new ProcessStatusPublisher(EventAggregator, process, channel == Channel.One ? "1" : "2");

        /// <summary>E1900ProcessBase.RunStep: a step that ends false cancels the run.</summary>
        internal static bool RunStep(object step, object parameters, bool ignoreIsCancelled = false)
        {
            // Once IsCancelled is set, later steps are skipped and return false unless
            // ignoreIsCancelled is passed. After a step runs, IsCancelled and IsStopped are only
            // ever raised, never cleared. For example, a step whose DoWork returns false sets
            // IsCancelled, and the next RunStep returns false without running. A true result means
            // only that the step ran.
            if (!ignoreIsCancelled && R.Get<bool>(parameters, "IsCancelled")) { return false; }
            var ok = ((TimerBase)step).DoWork();
            if (!R.Get<bool>(parameters, "IsCancelled")) { R.Set(parameters, "IsCancelled", !ok); }
            if (!R.Get<bool>(parameters, "IsStopped")) { R.Set(parameters, "IsStopped", ((TimerBase)step).IsStopped); }
            return true;
        }

        /// <summary>MoveCS1200ToPosition then AdjustCS1200, as the sampling and leak check sub-processes join them.</summary>
        internal static void MoveCS1200(object core, object parameters, CS1200Positions target)
        {
            // The target goes on the shared parameters before either step is built; because
            // RunStep is called without ignoreIsCancelled, a cancelled move also skips
            // AdjustCS1200.
            R.Set(parameters, "CS1200TargetPosition", target);
            RunStep(R.New("Infrastructure.Process.Steps.MoveCS1200ToPosition", core, parameters), parameters);
            RunStep(R.New("Infrastructure.Process.Steps.AdjustCS1200", core, parameters, true), parameters);
        }

        /// <summary>A folder of its own per test, under one that the next run clears first.</summary>
        internal static string NewFolder()
        {
            // A fresh random name per call keeps each test's files apart under the shared root.
            var folder = Path.Combine(ROOT.Value, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Lazy runs this once per process, on the first NewFolder call, so folders left by an
        /// earlier run are removed while folders made in this run stay.
        /// </summary>
        private static readonly Lazy<string> ROOT = new Lazy<string>(() =>
        {
            var root = Path.Combine(Path.GetTempPath(), "stationB");
            if (Directory.Exists(root)) { Directory.Delete(root, true); }
            return root;
        });

        private E1900FlowProfessor NewFlowProfessor(StepLogItem stepLog)
        {
            // The last argument is the channel's enabled state; StartTests passes false to get a
            // controller that is given no port.
            var fpParameters = R.Call("Models.Instruments.FlowProfessor.E1900FlowProfessorParametersFactory", "Create", Parameters, stepLog, true);
            return (E1900FlowProfessor)R.New("Models.Instruments.E1900FlowProfessor", fpParameters);
        }
    }
}
