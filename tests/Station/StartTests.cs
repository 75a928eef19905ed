using BelradorFP.Modules.RX63N;
using Norlanex.Infrastructure.Enums;
using Norlanex.Models.Instruments;
using Norlanex.Modules.StepLog.Models;
using Xunit;

namespace Belrador.Tests.Station
{
    /// <summary>
    /// Instrument's start after InstrumentParametersFactory chose the ports (that factory reports
    /// each lookup to the WPF splash screen, so it cannot run here): E1900FlowProfessorFactory builds
    /// each flow controller on its channel's port with the saved gain, zero and atmosphere.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void EachFlowControllerStartsOnItsPortWithTheSavedCalibration()
        {
            var station = new Station(Station.NewFolder(), c => c.CH2.MaxStepPosition = 24000);
            var fp1 = (RX63NController)station.FP1;
            var fp2 = (RX63NController)station.FP2;
            Assert.Equal(new object[] { (byte)1, 1000, 3, Station.ATMOSPHERE, 30000 }, new object[] { fp1.Comport, fp1.Gain, fp1.Zero, fp1.AtmospherePsia, station.FP1.MaxStepPosition });
            Assert.Equal(new object[] { (byte)2, 1010, 5, Station.ATMOSPHERE, 24000 }, new object[] { fp2.Comport, fp2.Gain, fp2.Zero, fp2.AtmospherePsia, station.FP2.MaxStepPosition });
            Assert.Equal(Channel.Two, station.FP2.Channel);

            // A disabled channel's controller is given no port, so its link never starts.
            station.Config.CH2.IsEnabled = false;
            var fpParameters = R.Call("Models.Instruments.FlowProfessor.E1900FlowProfessorParametersFactory", "Create", station.Parameters,
                new StepLogItem { Channel = Channel.Two }, station.Config.CH2.IsEnabled);
            var disabled = (E1900FlowProfessor)R.New("Models.Instruments.E1900FlowProfessor", fpParameters);
            disabled.StartCommunication();
            disabled.Refresh();
            Assert.Equal(0, disabled.Comport);
            Assert.False(R.Get<bool>(disabled, "IsEnabled"));
            Assert.False(disabled.IsCommunicating);
            station.FP1.Refresh();
            Assert.True(fp1.IsCommunicating);
        }
    }
}
