/*
 * Creates an Instrument1900 by passing the instrument parameters to its constructor.
 */
namespace Norlanex.Models.Instruments;
internal static class Instrument1900Factory
{
	internal static Instrument1900 Create(InstrumentParameters parameters) => new(parameters);
}
