using System.Linq;
using Belrador.Common.Collections;
using BelradorFP.Modules.Pressure.Models;
using BelradorFP.Modules.RX63N;

namespace BelradorFP.Instrument
{
    /// <summary>
    /// A Flow Professor board over its serial link, with the readings the station works from.
    /// </summary>
    public abstract class FlowProfessorBase : RX63NController
    {
        /// <summary>
        /// Readings in the rolling average: 10 polls, 4 s at the station's 400 ms interval.
        /// </summary>
        private const int PSIA_AVERAGE_COUNT = 10;

        private readonly FixedConcurrentQueue<double> _PsiaReadings = new FixedConcurrentQueue<double>(PSIA_AVERAGE_COUNT);

        /// <summary>
        /// Does not open the link; StartCommunication does.
        /// </summary>
        protected FlowProfessorBase(FlowProfessorParameters parameters) : base(parameters)
        {
            PressureUpdated += OnPressureUpdated;
        }

        /// <summary>
        /// Gauge pressure: negative under vacuum.
        /// </summary>
        public double Psig => Psia - AtmospherePsia;

        /// <summary>
        /// Average of the last readings; the current Psia until the first reading arrives.
        /// </summary>
        public double PsiaAverage => _PsiaReadings.IsEmpty ? Psia : _PsiaReadings.Average();

        private void OnPressureUpdated(IFPPressureData pressureData) => _PsiaReadings.Enqueue(pressureData.Psia);
    }
}
