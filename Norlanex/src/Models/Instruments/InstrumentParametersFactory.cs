/*
 * Gathers what an Instrument needs at startup: comport numbers for the Unicard, two FP channels,
 * two IMS channels and the Zeno logger, plus Unicard controller settings, configuration,
 * calibration and the device serial number. Each comport lookup follows the same order: if the
 * override settings enable that device, their port is used; otherwise the port is looked up
 * through BelradorFtdi by device name and FTDI channel, and a result of 0 falls back to the
 * override's port. Devices not in use for the configuration get port 0 with no lookup. A
 * splash-screen status message is shown before each lookup.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Directories;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Override.Models;
using Belrador.Ftdi;
using Belrador.SL2.Controllers;
using Belrador.SL2.Models;
using Belrador.SL2.Models.Base;
using Belrador.Common.Modules.SplashScreen;
using Norlanex.Modules.FPCalibration.Models;
using Prism.Events;
using Norlanex.Infrastructure.Models;

namespace Norlanex.Models.Instruments
{
    internal static class InstrumentParametersFactory
    {
        internal static InstrumentParameters Create(IEventAggregator eventAggregator, IConfiguration configuration, IOverrideModel overrideModel, IFPCalibration fpCalibration)
        {
            SplashScreenHelper.ShowStartUpStatus("Getting Comports...");
            // Comports are resolved first because the Unicard parameters below reuse
            // UnicardComport.
            var comports = new Infrastructure.Models.Comports
            {
                UnicardComport = GetUnicardComport(overrideModel),
                FP1Comport = GetFPComport(configuration, overrideModel, Channel.One),
                FP2Comport = GetFPComport(configuration, overrideModel, Channel.Two),
                IMS1Comport = GetIMSComport(configuration, overrideModel, Channel.One),
                IMS2Comport = GetIMSComport(configuration, overrideModel, Channel.Two),
                ZenoLoggerComport = GetZenoLoggerComport(configuration, overrideModel),
            };

            // Directories come from Paths.Current, while the board number and test mode are fixed
            // values set here.
            var unicardParameters = new UnicardControllerParameters
            {
                BoardNumber = 20,

                CalibrationDirectory = Paths.Current.Calibration,
                Comport = comports.UnicardComport,
                EventAggregator = eventAggregator,
                LogDirectory = Paths.Current.Logs,
                IsTestMode = false,
                Map = new Map(),
                SettingsDirectory = Paths.Current.Configuration
            };

            var parameters = new InstrumentParameters
            {
                EventAggregator = eventAggregator,
                Configuration = configuration,
                Comports = comports,
                FPCalibration = fpCalibration,
                SerialNumber = Get1900SerialNumber(),
                UnicardParameters = unicardParameters
            };
            return parameters;
        }

        private static byte GetFPComport(IConfiguration configuration, IOverrideModel overrideModel, Channel channel)
        {
            // A single-channel configuration has no second FP, so channel Two returns 0 before any
            // status message or lookup.
            if (configuration.IsSingleChannel() && (channel == Channel.Two))
            {
                return 0;
            }
            SplashScreenHelper.ShowStartUpStatus($"Getting FP {channel.GetDisplayName()} Comport...");
            if (overrideModel.IsFPOverrideEnabled)
            {
                return overrideModel.GetFlowProfessorComport(channel);
            }
            // The FP lookups query the same E1900H device as the IMS lookups, told apart by FTDI
            // channel.
            var comport = BelradorFtdi.GetPortFor("E1900H", GetFPFtdiChannel(channel));
            // Zero means no port was found, so the override's configured port is used even though
            // the override is not enabled.
            if (comport == 0)
            {
                comport = overrideModel.GetFlowProfessorComport(channel);
            }

            return comport;
        }

        private static string Get1900SerialNumber()
        {
            return BelradorFtdi.GetSerialNumberFor("E1900H");
        }

        /// <summary>
        /// Channel One maps to FTDI channel A and Two to B; any other value falls back to A.
        /// </summary>
        private static FtdiChannel GetFPFtdiChannel(Channel channel)
        {
            switch (channel)
            {
                case Channel.One:
                    return FtdiChannel.A;
                case Channel.Two:
                    return FtdiChannel.B;
            }
            return FtdiChannel.A;
        }

        private static byte GetIMSComport(IConfiguration configuration, IOverrideModel overrideModel, Channel channel)
        {
            var config = configuration.GetChannelConfiguration(channel);
            // Only channels configured with a rotary valve get an IMS port; any other channel
            // returns 0.
            var usesRotaryValve = config.UsesRotaryValve();
            if (!usesRotaryValve)
            {
                return 0;
            }
            SplashScreenHelper.ShowStartUpStatus($"Getting CH {channel.GetDisplayName()} IMS Comport...");
            if (overrideModel.IsIMSOverrideEnabled)
            {
                return overrideModel.GetIMSComport(channel);
            }
            var comport = BelradorFtdi.GetPortFor("E1900H", GetIMSFtdiChannel(channel));
            if (comport == 0)
            {
                comport = overrideModel.GetIMSComport(channel);
            }

            return comport;
        }

        /// <summary>
        /// IMS channels map the other way round: One to D, Two to C, with D as the fallback.
        /// </summary>
        private static FtdiChannel GetIMSFtdiChannel(Channel channel)
        {
            switch (channel)
            {
                case Channel.One:
                    return FtdiChannel.D;
                case Channel.Two:
                    return FtdiChannel.C;
            }
            return FtdiChannel.D;
        }

        private static byte GetUnicardComport(IOverrideModel overrideModel)
        {
            SplashScreenHelper.ShowStartUpStatus("Getting Unicard Comport...");
            if (overrideModel.IsUnicardOverrideEnabled)
            {
                return overrideModel.UnicardComport;
            }
            // The Unicard is looked up by device name alone, with no FTDI channel.
            var comport = BelradorFtdi.GetPortFor("E1900C");
            if (comport == 0)
            {
                comport = overrideModel.UnicardComport;
            }

            return comport;
        }

        private static byte GetZenoLoggerComport(IConfiguration configuration, IOverrideModel overrideModel)
        {
            // With the data logger disabled, 0 is returned and no status message is shown.
            if (!configuration.IsDataLoggerEnabled)
            {
                return 0;
            }
            SplashScreenHelper.ShowStartUpStatus("Getting Data Logger Comport...");
            if (overrideModel.IsZenoLoggerOverrideEnabled)
            {
                return overrideModel.ZenoLoggerComport;
            }
            var comport = BelradorFtdi.GetPortFor("E1900DL");
            if (comport == 0)
            {
                comport = overrideModel.ZenoLoggerComport;
            }
            return comport;
        }
    }
}
