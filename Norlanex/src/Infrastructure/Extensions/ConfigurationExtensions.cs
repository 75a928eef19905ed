using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Modules.LeakCheck.Models;
using System;
using ZenoLogger;

namespace Norlanex.Infrastructure.Extensions
{
    /// <summary>
    /// Whole-configuration helpers; most of them throw if the configuration or any of its
    /// sub-models is null.
    /// </summary>
    internal static class ConfigurationExtensions
    {
        /// <summary>
        /// Get which channell is enabled based on the number of channels saved to configuration
        /// </summary>
        /// <param name="config"></param>
        internal static void DisableOrEnableChannel2(this Configuration config)
        {
            // The method returns silently when any part of the configuration is missing, leaving
            // channel 2 unchanged.
            if(IsAnyConfigurationModelNull(config))
            {
                return;
            }

            if(config.NumberOfChannels == NumberOfChannels.One)
            {
                // Any count other than One enables channel 2, including values that are not Two.
                config.Channel2Configuration.IsEnabled = false;
            }
            else
            {
                config.Channel2Configuration.IsEnabled = true;
            }
        }

        /// <summary>
        /// Check to see if the configuration is only enabled for one channel
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        internal static bool IsSingleChannel(this IConfiguration config)
        {
            // Unlike the other helpers, this does not check for a null config.
            if(config.NumberOfChannels == NumberOfChannels.One)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get the channel configuration that is configured by the given name
        /// </summary>
        /// <param name="configVM"></param>
        /// <param name="channelName"></param>
        /// <returns></returns>
        internal static ChannelConfiguration GetChannelConfiguration(this ConfigurationViewModel configVM, string channelName)
        {
            //If the configuraiton is null it is a huge problem
            if (configVM == null)
            {
                // The single argument is taken as the parameter name, so the text here appears as
                // the parameter name in the exception.
                throw new ArgumentNullException("ConfigurationViewModel cannot be null");
            }

            // Only the exact strings "1" and "2" match; any other text, such as " 1" or "One",
            // returns null.
            switch (channelName)
            {
                case "1": 
                    return configVM.Channel1Configuration; 
                case "2":
                    return configVM.Channel2Configuration;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Get the channel configuration that is configured by the given channel
        /// </summary>
        /// <param name="configVM"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        internal static ChannelConfiguration GetChannelConfiguration(this ConfigurationViewModel configVM, Channel channel)
        {
            //If the configuraiton is null it is a huge problem
            if (IsAnyConfigurationModelNull(configVM))
            {
                throw new ArgumentNullException("IConfiguration cannot be null");
            }

            switch (channel)
            {
                case Channel.One:
                    return configVM.Channel1Configuration;
                case Channel.Two:
                    return configVM.Channel2Configuration;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Get the channel configuration that is configured by the given channel
        /// </summary>
        /// <param name="config"></param>
        /// <param name="channel"></param>
        /// <returns></returns>
        internal static IChannelConfiguration GetChannelConfiguration(this IConfiguration config, Channel channel)
        {
            //If the configuraiton is null it is a huge problem
            if(IsAnyConfigurationModelNull(config))
            {
                throw new ArgumentNullException("IConfiguration cannot be null");
            }

            switch(channel)
            {
                case Channel.One:
                    return config.Channel1Configuration;
                case Channel.Two:
                    return config.Channel2Configuration;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Check to see if this configuration uses pressure sensors
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        internal static bool UsesPositionPressureSensors(this IConfiguration config)
        {
            // Throws on a missing model, whereas GetTotalNumberOfSamplePositions returns 0 in the
            // same case.
            if (IsAnyConfigurationModelNull(config))
            {
                throw new ArgumentNullException("IConfiguration cannot be null");
            }
            else if (config.Channel1Configuration.UsesPositionPressureSensors())
            {
                return true;
            }
            else if (config.Channel2Configuration.UsesPositionPressureSensors())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get the total number of sample positions for this configuration
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        internal static int GetTotalNumberOfSamplePositions(this IConfiguration config)
        {
            if(IsAnyConfigurationModelNull(config))
            {
                return 0;
            }

            // A disabled channel 1 contributes 0 positions.
            var channel1NumPositions = config.Channel1Configuration.GetNumberOfPositions();
            var totalNumbers = channel1NumPositions;
        
            // Channel 2 counts only when enabled; for example 16 positions on channel 1 plus 8 on
            // channel 2 gives 24.
            if(config.Channel2Configuration.IsEnabled)
            {
                var channel2NumPositions = config.Channel2Configuration.GetNumberOfPositions();
                totalNumbers += channel2NumPositions;
            }

            return totalNumbers;
        }

        /// <summary>
        /// Check to see if this configuration uses the rotary valve
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        internal static bool UsesRotaryValve(this IConfiguration config)
        {
            if(IsAnyConfigurationModelNull(config))
            {
                throw new ArgumentNullException("IConfiguration cannot be null");
            }
            else if(config.Channel1Configuration.UsesRotaryValve())
            {
                return true;
            }
            else if(config.Channel2Configuration.UsesRotaryValve())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Check that any value is null, if it is we have a big issue
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        private static bool IsAnyConfigurationModelNull(this IConfiguration configuration)
        {
            if (configuration == null)
            {
                return true;
            }
            else if (configuration.Channel1Configuration == null || configuration.Channel2Configuration == null || configuration.LeakCheckConfiguration == null)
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
