using Belrador.Common.Extensions;
using Belrador.Common.Extensions.Scientific;
using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.Configuration.Models.Channel;
using System;
using System.Text;
using BelradorFP.Extensions;
using ZenoLogger;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// Per-channel questions about valve layout, volumes, pressure targets and printing. Most
    /// methods treat a null or disabled channel as having no hardware.
    /// </summary>
    public static class ChannelConfigurationExtensions
    {
        /// <summary>
        /// Return the liters of volume used for sampling for the given hardware
        /// </summary>
        /// <param name="config"></param>
        /// <param name="restrictorAssembly"></param>
        /// <returns></returns>
        public static double AssemblyVolumeML(this IChannelConfiguration config, RestrictorAssembly restrictorAssembly)
        {
            // A null or disabled channel contributes no assembly volume.
            if (config.IsNullOrDisabled())
            {
                return 0;
            }
            else if (config.Channel == Channel.One && config.IsSinglePosition())
            {
                if (restrictorAssembly == RestrictorAssembly.ToolLess)
                {
                    return 5.3;
                }
                else
                {
                    return 5.1;
                }
            }
            else if (config.Channel == Channel.One && config.IsEightPosition())
            {
                // The eight-position assembly uses 5 regardless of the restrictor type.
                return 5;
            }
            else if (config.Channel == Channel.One && config.IsSixteenPosition())
            {
                if (restrictorAssembly == RestrictorAssembly.ToolLess)
                {
                    return 5.3;
                }
                else
                {
                    return 5.1;
                }
            }
            else if (config.Channel == Channel.Two)
            {
                if (restrictorAssembly == RestrictorAssembly.ToolLess)
                {
                    return 4.85;
                }
                else
                {
                    return 4.3;
                }
            }
            else
            {
                // Reached, for example, by a channel 1 config whose position count is none of one,
                // eight or sixteen.
                return 0;
            }
        }

        /// <summary>
        /// Get the auto sample interval duration as a time span given the unit of time.
        /// </summary>
        /// <param name="config"></param>
        /// <returns>A timespan of the duration otherwise is is min value if something went wrong</returns>
        public static TimeSpan GetAutoSampleIntervalAsTimeSpan(this IChannelConfiguration config)
        {
            if (config.IsNullOrDisabled())
            {
                // TimeSpan.MinValue signals no valid interval; callers must test for it before
                // adding it to a date, which would overflow.
                return TimeSpan.MinValue;
            }

            switch (config.AutoSampleIntervalUnitOfTime)
            {
                case UnitOfTime.Minutes:
                    return TimeSpan.FromMinutes(config.AutoSampleIntervalDuration);
                case UnitOfTime.Hours:
                    return TimeSpan.FromHours(config.AutoSampleIntervalDuration);
                case UnitOfTime.Days:
                    return TimeSpan.FromDays(config.AutoSampleIntervalDuration);
                case UnitOfTime.Weeks:
                    // TimeSpan has no FromWeeks, so weeks become days: a duration of 2 weeks gives
                    // FromDays(14).
                    return TimeSpan.FromDays(config.AutoSampleIntervalDuration * 7d);
                default:
                    // Unhandled units also yield MinValue rather than throwing.
                    return TimeSpan.MinValue;
            }
        }

        /// <summary>
        /// Convert the number of positions to the true int position
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static int GetNumberOfPositions(this IChannelConfiguration config)
        {
            if(config.IsNullOrDisabled())
            {
                // A disabled channel reports zero positions, so it adds nothing to position
                // totals.
                return 0;
            }
            else
            {
                return config.NumberOfPositions.AsInt();
            }
        }

        /// <summary>
        /// Create the print out string for this object model. This will make is easier when we need to print the current
        /// state of the system out to the printer.
        /// </summary>
        /// <returns></returns>
        public static string GetPrintOut(this IChannelConfiguration config, double atmPressure)
        {
            // The config is not null-checked here; a null config throws on the first property
            // access.
            var printout = new StringBuilder();
            printout.AppendLine($"CH {config.Channel.GetDisplayName()} Configuration");
            printout.AppendLine(config.NumberOfPositions.GetDisplayName());
            printout.AppendLine($"Restrictor: {config.Restrictor.GetDisplayName()}");
            printout.AppendLine($"Pre Flush Duration: {config.PreFlushDurationMins.ToString("N1")} mins");
            printout.AppendLine($"Post Flush Duration: {config.PostFlushDurationMins.ToString("N1")} mins");
            printout.AppendLine($"Max Start Pressure: {config.MaxAllowedStartPsia.ToString()} psia");
            printout.AppendLine($"Min End Pressure: {config.MinEndPsia.ToString()} psia");
            printout.AppendLine($"Max End Pressure: {config.MaxEndPsia.ToString()} psia");
            printout.AppendLine($"Min Flow Range: {config.FlowRangeMin.ToString()} cc/min");
            printout.AppendLine($"Max Flow Range: {config.FlowRangeMax.ToString()} cc/min");
            printout.AppendLine($"Grab Sample? {config.IsGrabSampleModeEnabled.ToString()}");
            printout.AppendLine();
            printout.AppendLine($"CH {config.Channel.GetDisplayName()} Sampling Parameters");
            printout.AppendLine($"Calibrated Flow Rate: {config.FormattedCalibratedFlowRate.ToString()} cc/min");
            printout.AppendLine($"Sample Duration: {config.DefaultSampleDurationMins.ToString()} mins");
            // Uses the custom mL value or the enum volume, per SampleVolumeML.
            printout.AppendLine($"Canister Volume: {config.SampleVolumeML().ToString("N1")} mL");
            printout.AppendLine($"Unit Of Pressure: {config.EndPressureTarget.GetDisplayName()}");                    
            // The result depends on the atmPressure passed in, and is 0 when the end pressure
            // target is neither Psia nor inHg below atmosphere.
            printout.AppendLine($"Target End Psia: {config.TargetEndPressureAsPsia(atmPressure).ToString()} psia");
            // Prints the vacuum setting whichever pressure unit is selected.
            printout.AppendLine($"Target Vacuum: {config.TargetVacuumInHg().ToString("N3")} inHg below atm");

            return printout.ToString();
        }

        /// <summary>
        /// Check to see if the passed in model is an eight position valve
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool IsEightPosition(this IChannelConfiguration config)
        {
            if (config.IsNullOrDisabled())
            {
                return false;
            }
            else if (config.NumberOfPositions == NumberOfPositions.Eight)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Check to see if the passed in model is null or disabled.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool IsNullOrDisabled(this IChannelConfiguration config)
        {
            // Callers depend on this null test to call the other extensions on a possibly null
            // config without throwing.
            if (config == null)
            {
                return true;
            }
            else if (!config.IsEnabled)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Check to see if the passed in model is a sixteen position valve
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool IsSixteenPosition(this IChannelConfiguration config)
        {
            if (config.IsNullOrDisabled())
            {
                return false;
            }
            else if (config.NumberOfPositions == NumberOfPositions.Sixteen)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Check to see if the model is single position
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool IsSinglePosition(this IChannelConfiguration config)
        {
            if (config.IsNullOrDisabled())
            {
                return false;
            }
            else if (config.NumberOfPositions == NumberOfPositions.One)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Indicator that the end pressure target is using hg vacuum or psia
        /// </summary>
        /// <param name="chConfig"></param>
        /// <returns></returns>
        public static bool IsTargetEndPressurePsia(this IChannelConfiguration chConfig)
        {
            // Unlike the position checks, this does not test for null or disabled, so a null
            // config throws here.
            return chConfig.EndPressureTarget == EndPressureTargets.Psia;
        }

        /// <summary>
        /// If the Sample volume is a custom type return the configured value, otherwise convert the enum
        /// to its true value for the chamber volume of the canister. By default the enum is in L and that
        /// is converted to mL
        /// </summary>
        /// <returns></returns>
        public static double SampleVolumeML(this IChannelConfiguration config)
        {
            // Also not guarded against null, and does not check whether the channel is enabled.
            if (config.SampleVolume.IsCustom())
            {
                return config.CustomSampleVolumeML;
            }
            else
            {
                return config.SampleVolume.GetTrueVolumeML();
            }
        }

        /// <summary>
        /// This will place the target end pressure in psia if using psia units
        /// </summary>
        /// <param name="chConfig"></param>
        public static double TargetEndPressureAsPsia(this IChannelConfiguration chConfig, double atmPsia)
        {
            if(chConfig.EndPressureTarget == EndPressureTargets.Psia)
            {
                return chConfig.TargetEndPsia;
            }
            else if(chConfig.EndPressureTarget == EndPressureTargets.InHgBelowAtm)
            {
                // Converts the vacuum to psi and subtracts it from atmospheric pressure, so a
                // larger vacuum gives a lower absolute end pressure.
                return atmPsia - chConfig.TargetVacuumInHg().ConvertToPsiFromInchHg();
            }
            else
            {
                // Any other target unit returns 0 psia.
                return 0;
            }
        }

        /// <summary>
        /// Return the value in inches of HG
        /// </summary>
        /// <param name="chConfig"></param>
        /// <returns></returns>
        public static double TargetVacuumInHg(this IChannelConfiguration chConfig)
        {
            if (chConfig.TargetVacuumValue.IsCustom())
            {
                return chConfig.CustomTargetVacuumRemainingInHg;
            }
            else
            {
                return chConfig.TargetVacuumValue.InchesHg();
            }
        }

        /// <summary>
        /// Check to see if the passed in model has position based pressure sensors
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool UsesPositionPressureSensors(this IChannelConfiguration config)
        {
            if (config.IsNullOrDisabled())
            {
                return false;
            }
            else if (config.Channel == Channel.Two)
            {
                return false;
            }
            else if(config.IsEightPosition())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Check to see if the passed in model has a rotary switch
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static bool UsesRotaryValve(this IChannelConfiguration config)
        {
            if (config.IsNullOrDisabled())
            {
                return false;
            }
            else if (config.IsEightPosition())
            {
                // Eight- and sixteen-position channels use the rotary valve; single-position
                // channels do not.
                return true;
            }
            else if (config.IsSixteenPosition())
            {
                return true;
            }
            else
            {
                return false;
            }
        }            
    }
}
