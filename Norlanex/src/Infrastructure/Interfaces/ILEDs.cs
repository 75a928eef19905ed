namespace Norlanex.Infrastructure.Interfaces;
/// <summary>
/// Defines a series of getters to access the sampling state of the
/// LEDS.
/// </summary>
public interface ILEDs
{
    /// <summary>
    /// Gets a value indicating whether the user interface
    /// should show the optical sensitive button bar indicating channel 1
    /// is sampling. Sampling comes one, either due to a thermo valve
    /// switch commanded by ICGEM, or when a rotary valve or restrictor is
    /// moved to a non sampling position.
    /// </summary>
    bool IsCH1SamplingLightOn { get; }

    /// <summary>
    /// Gets a value indicating whether the user interface
    /// should show the optical sensitive button bar indicating channel 2
    /// is sampling. Sampling comes one, either due to a thermo valve
    /// switch commanded by ICGEM, or when a rotary valve or restrictor is
    /// moved to a non sampling position.
    /// </summary>
    bool IsCH2SamplingLightOn { get; }
}
