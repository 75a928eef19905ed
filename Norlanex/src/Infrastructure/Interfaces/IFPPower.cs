/*
 * Pairs an on/off query with commands that switch FP power.
 */
namespace Norlanex.Infrastructure.Interfaces;

internal interface IFPPower
{
    bool IsOn { get; }

    void TurnOff();
    void TurnOn();
}
