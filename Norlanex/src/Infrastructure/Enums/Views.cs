/*
 * Names the application's screens, several of them split per channel, such as calibration,
 * configuration and leak test.
 */
namespace Norlanex.Infrastructure.Enums;
public enum Views
{
    CH1Calibration,
    CH2Calibration,
    DataLog,
    DiagnosticStatus,
    Diagnostic1900,
    DiagnosticFP,
    DiagnosticRotaryValve,
    Sequence,
    LeakCheck,
    Configuration,
    CH1Configuration,
    CH2Configuration,
    Override,
    UnicardCalibration,
    FPCalibration,
    CH1LeakTest,
    CH2LeakTest
}
