namespace Norlanex.Infrastructure.Enums;

/// <summary>
/// Each kind of operation has one member per channel, so adding a third channel means adding a
/// member to every pair.
/// </summary>
public enum ProcessType
{
    /// <summary>
    /// Channel 1 sampling operations.
    /// </summary>
    CH1SamplingProcess,
    /// <summary>
    /// Channel 2 sampling operations.
    /// </summary>
    CH2SamplingProcess,
    /// <summary>
    /// Channel 1 calibration operations.
    /// </summary>
    CH1CalibrationProcess,
    /// <summary>
    /// Channel 2 calibration operations.
    /// </summary>
    CH2CalibrationProcess,
    /// <summary>
    /// Channel 1 leak check operations.
    /// </summary>
    CH1LeakCheckProcess,
    /// <summary>
    /// Channel 2 leak check operations.
    /// </summary>
    CH2LeakCheckProcess,
    /// <summary>
    /// Channel 1 leak test operations.
    /// </summary>
    CH1LeakTestProcess,
    /// <summary>
    /// Channel 2 leak test operations.
    /// </summary>
    CH2LeakTestProcess
}
