using System.Collections.Generic;
using System.Runtime.Serialization;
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
    }
}
