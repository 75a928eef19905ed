/*
 * Read-only states of the per-channel active outputs, power reset and intake pump.
 */
namespace Norlanex.Infrastructure.Interfaces;
internal interface IBinaryOuts
{
    bool CH1ActiveOut { get; }
    bool CH2ActiveOut { get; }
    bool IsPowerResetOn { get; }
    bool IsIntakePumpOn { get; }
}
