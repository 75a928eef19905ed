/*
 * Exposes a channel's pressure together with its InHg vacuum reading.
 */
namespace Norlanex.Infrastructure.Interfaces;
internal interface IChannelPressure
{
    double InHgVacuum { get; }
    double Pressure { get; }
}
