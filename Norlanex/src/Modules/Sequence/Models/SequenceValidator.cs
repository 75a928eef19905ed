/*
 * Keeps the sequence table consistent with the instrument configuration.
 * ClearAndReinitializeSequenceIfNecessary rebuilds the table when its row counts, in total or per
 * channel, differ from the configured position counts. Validate is meant to be called repeatedly
 * but works only once more than five seconds have passed. It then checks each row against its
 * channel's default duration and maximum start pressure, checks schedule overlaps on channel One
 * (and on channel Two unless single-channel), and calls EnforceOnlyOneStartItemPerChannel.
 */
using Norlanex.Infrastructure.Extensions;
using Belrador.Logging;
using Belrador.Common.Utils;
using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Modules.Sequence.ViewModels;
using Prism.Events;
using System;
using Norlanex.Infrastructure.Directories;
using System.Linq;

namespace Norlanex.Modules.Sequence.Models
{
    internal sealed class SequenceValidator
    {
        private const double VALIDATION_INTERVAL_SECS = 5.0;
        private readonly ConfigurationSub _Configuration;
        private bool _IsValidating;
        private readonly SequenceViewModel _SequenceViewModel;        
        private readonly  BelradorStopwatch _ValidationTimer = new BelradorStopwatch();        

        internal SequenceValidator(IEventAggregator eventAggregator, SequenceViewModel sequenceViewModel, IConfiguration initial)
        {
            _Configuration = new ConfigurationSub(eventAggregator, initial);
            _SequenceViewModel = sequenceViewModel;
        }
        
        internal void ClearAndReinitializeSequenceIfNecessary()
        {
            if (!DoesSequenceMatchInstrumentConfiguration())
                _SequenceViewModel.ReInitializeCollection();
        }

        internal void Validate()
        {
            // A call that arrives while a validation is running returns at once; the finally block
            // clears the flag even after an exception.
            if (_IsValidating) return;
            _IsValidating = true;

            // The timer starts on the first call, so the first pass runs on a later call more than
            // five seconds after it, not immediately.
            if (_ValidationTimer.IsRunning == false)            
                _ValidationTimer.Restart();

            try
            {
                if (_ValidationTimer.Elapsed.TotalSeconds > VALIDATION_INTERVAL_SECS)
                {
                    foreach (var sequenceItem in _SequenceViewModel.Collection)
                    {
                        var channelConfiguration = _Configuration.GetChannelConfiguration(sequenceItem.Channel);
                        sequenceItem.Validate(channelConfiguration.DefaultSampleDurationMins, channelConfiguration.MaxAllowedStartPsia);
                    }
                   
                    _SequenceViewModel.ValidateScheduleOverlaps(Channel.One);

                    if (!_Configuration.IsSingleChannel())
                        _SequenceViewModel.ValidateScheduleOverlaps(Channel.Two);

                    _SequenceViewModel.EnforceOnlyOneStartItemPerChannel();

                    _ValidationTimer.Restart();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. The timer is not restarted in that case, so the
                // next call past the interval tries again.
                DebugLog.WriteToLog(Paths.Current.Logs, ex);
            }
            finally
            {
                _IsValidating = false;
            }
        }

        

        private bool DoesSequenceMatchInstrumentConfiguration()
        {
            // With a configuration totalling 16 positions, 8 per channel, a table of 16 rows split
            // 10 and 6 passes this check but fails a per-channel check below.
            if (_SequenceViewModel.Collection.Count != _Configuration.GetTotalNumberOfSamplePositions())
                return false;

            if (_SequenceViewModel.Collection.Count(i => i.Channel == Channel.One) != _Configuration.Channel1Configuration.GetNumberOfPositions())
                return false;

            if (_SequenceViewModel.Collection.Count(i => i.Channel == Channel.Two) != _Configuration.Channel2Configuration.GetNumberOfPositions())
                return false;

            return true;
        }
    }
}
