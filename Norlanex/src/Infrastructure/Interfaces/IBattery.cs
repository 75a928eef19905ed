/*
 * Exposes battery presence, charge percentage and power source, with elapsed battery time and
 * power status as nullable text.
 */
namespace Norlanex.Infrastructure.Interfaces;
public interface IBattery
{
    byte BatteryLifePercent { get; } 
    bool IsOnBatteryPower { get; }
    bool HasBattery { get; }
    string ? OnBatteryPowerElapsed { get; }
    string ? PowerStatus { get; }
}
