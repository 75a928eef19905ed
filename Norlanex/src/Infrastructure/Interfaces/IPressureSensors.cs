namespace Norlanex.Infrastructure.Interfaces;
/// <summary>
/// All eight position pressure sensors: positions 1 and 2 from IRegularPressureSensors, 3 to 8
/// from IMFCPressureSensors.
/// </summary>
internal interface IPressureSensors : IRegularPressureSensors, IMFCPressureSensors
{
}
