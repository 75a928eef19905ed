namespace Belrador.SL2.Enums
{
    /// <summary>
    /// How a zone's heater output is made. Heater (the default) is the computed control; Cryo and
    /// Pid always send HeaterMax; Valve sends full power while the setpoint is double.MaxValue.
    /// </summary>
    public enum TemperatureZoneTypes
    {
        Heater = 0,
        Cryo,
        Pid,
        Valve
    }
}
