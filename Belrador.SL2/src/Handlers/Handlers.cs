/*
 * Handler signatures passing the sender and the new heater-max, setpoint or thermocouple value.
 */
namespace Belrador.SL2.Handlers
{
    public delegate void HeaterMaxChangedEventHandler(object sender, byte value);

    public delegate void HeaterSetpointChangedEventHandler(object sender, double value);

    public delegate void ThermoCoupleChangedEventHandler(object sender, double value);
}
