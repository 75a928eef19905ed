using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Belrador.Common.Utils;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.ViewModels;
using Xunit;

namespace Belrador.Tests.Station
{
    /// <summary>
    /// The CS1200 diagnostics page's model builds an FPCommunicationViewModel, which asks WPF for
    /// design mode, so it is allocated here with its flow controller and its commands' actions are
    /// called as the commands call them.
    /// </summary>
    public class FPDiagnosticsTests
    {
        [Fact]
        public void TheValveAndSpinCommandsReachTheFlowControllerWithinItsLoggedRange()
        {
            var station = new Station(Station.NewFolder());
            var model = FormatterServices.GetUninitializedObject(R.T("Modules.Diagnostics.Models.E1900FlowProfessorDiagnosticModel"));
            R.Set(model, "FlowProfessor", station.FP1);

            // The valve toggle passes its checked state.
            R.Call(model, "ValveToggleExecute", true);
            Assert.True(station.FP1.IsValveOpen);
            R.Call(model, "ValveToggleExecute", false);
            Assert.False(station.FP1.IsValveOpen);

            // The spin buttons move the motor by SpinSteps; the board is told every step, the
            // step log stops at the configured maximum (30000) and at 0.
            station.StepLog1.CurrentStepPosition = 29500;
            var changed = new List<string>();
            station.FP1.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            R.Set(model, "SpinSteps", 1000);
            R.Call(model, "SpinMotorOpenExecute", new object[] { null });
            Assert.Equal(30000, station.FP1.CurrentStepPosition);
            Assert.True(station.FP1.IsMotorBusy);
            R.Set(model, "SpinSteps", 31000);
            R.Call(model, "SpinMotorCloseExecute", new object[] { null });
            Assert.Equal(0, station.FP1.CurrentStepPosition);
            Assert.Equal(-30000, station.FP1.MotorPosition);
            Assert.Contains("CurrentStepPosition", changed);
        }

        [Fact]
        public void PowerResetMonitoringIsPausedByStopMonitorAndResetsTheSilentMeterOnceStarted()
        {
            // Core's tick over FPPowerResetController: the one-channel meter is on but silent,
            // and more than the 30 s reset wait has passed since the controller was built. Its
            // communication model asks WPF for design mode, so it gets the parts it reads.
            var station = new Station(Station.NewFolder());
            var settings = (Configuration)FormatterServices.GetUninitializedObject(typeof(Configuration));
            R.Set(settings, "_NumberOfChannels", NumberOfChannels.One);
            var configuration = FormatterServices.GetUninitializedObject(typeof(ConfigurationSub));
            R.Set(configuration, "_DataModelWrapper", new DataModelSubscriptionWrapper<Configuration>(settings));
            var communication = FormatterServices.GetUninitializedObject(typeof(CommunicationViewModel));
            R.Set(communication, "_Configuration", configuration);
            R.Set(communication, "_FP1Communication", FormatterServices.GetUninitializedObject(typeof(FPCommunicationViewModel)));
            var power = R.New("Infrastructure.Models.FlowProfessorPower", station.Instrument1900);
            var resetWait = new BelradorStopwatch();
            R.Set(resetWait, "StartTime", DateTimeOffset.UtcNow.AddSeconds(-31));
            var controller = FormatterServices.GetUninitializedObject(R.T("Infrastructure.Models.FPPowerResetController"));
            R.Set(controller, "_Communication", communication);
            R.Set(controller, "_FlowProfessorPower", power);
            R.Set(controller, "_FPPowerResetStopwatch", resetWait);
            R.Set(controller, "_MonitorEnabledDelay", new BelradorStopwatch());

            R.Call(controller, "StopMonitor");
            R.Call(controller, "MonitorFPCommunicationsAndPower");
            Assert.True(R.Get<bool>(power, "IsOn"), "a stopped monitor power-cycled the meter");

            R.Call(controller, "StartMonitor");
            R.Call(controller, "MonitorFPCommunicationsAndPower");
            Assert.Equal(new object[] { false, 1 }, new object[] { R.Get(power, "IsOn"), R.Get(power, "ResetCounter") });
        }
    }
}
