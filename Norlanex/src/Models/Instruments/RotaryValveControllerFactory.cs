/*
 * Chooses a rotary valve implementation from a channel's configured number of positions. It passes
 * that channel's IMS comport, the unicard log directory and the channel as a byte.
 */
using Belrador.IMS.Valves.Interfaces;
using Belrador.SL2.Models.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;

namespace Norlanex.Models.Instruments;
internal static class RotaryValveControllerFactory
{
	internal static IRotaryValveController Create(InstrumentParameters parameters, ICalibration<double> voltageSensor, Channel channel)
	{
		var comport = parameters.Comports.GetIMSComport(channel);
		var numberOfPositions = parameters.Configuration.GetChannelConfiguration(channel).NumberOfPositions;
		var logDirectory = parameters.UnicardParameters.LogDirectory;

		switch (numberOfPositions)
		{
			case NumberOfPositions.Eight:
				{
					return new E1900RotaryValve(parameters.EventAggregator, comport, logDirectory, voltageSensor, channel.ToByte());
				}
			case NumberOfPositions.Sixteen:
				{
					return new Dalvenix.Models.Instrument1916(parameters.EventAggregator, comport, logDirectory, voltageSensor, channel.ToByte());
				}
			// Any other position count yields a disabled eight-port valve with no event
			// aggregator, whose move requests never reach a controller.
			default: 
				{
					return new E1900RotaryValve();
				}
		}
	}
}
