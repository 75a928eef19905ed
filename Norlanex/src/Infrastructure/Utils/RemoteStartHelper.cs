/*
 * Decides whether a channel should start sampling remotely, either because that channel's contact
 * is closed on the binary inputs or because the data logger helper has a start request. The data
 * logger helper is scoped by the channel's display name, and the duration properties pass its
 * values through unchanged.
 */
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.ViewModels;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using ZenoLogger.Utils;


namespace Norlanex.Infrastructure.Utils
{
    internal sealed class RemoteStartHelper : EventAggregatorBindableBase
    {
        private readonly BinaryInsViewModel _BinaryIns;
        private readonly Channel _Channel;
        private readonly DataLoggerStartSampleHelper _DataLoggerStartSampleHelper;
        private readonly string _Filter;

        internal RemoteStartHelper(IEventAggregator eventAggregator, Channel channel) : base(eventAggregator)
        {
            _BinaryIns = new BinaryInsViewModel(eventAggregator);
            _Channel = channel;

            // The display name is the filter the data logger helper is created with.
            _Filter = channel.GetDisplayName();
            _DataLoggerStartSampleHelper = new DataLoggerStartSampleHelper(eventAggregator, _Filter);
        }

        internal double FlushDurationMinutes => _DataLoggerStartSampleHelper.FlushDurationMinutes;

        internal bool IsDataLoggerRemoteStart => _DataLoggerStartSampleHelper.IsRemoteStartRequested;

        internal double SampleDurationMinutes => _DataLoggerStartSampleHelper.SampleDurationMinutes;

        internal bool GetIsRemoteStartNeeded()
        {
            // A closed contact returns true before the data logger request is looked at.
            if (_BinaryIns.GetIsCHContactClosed(_Channel))
            {
                return true;
            }

            if (_DataLoggerStartSampleHelper.IsRemoteStartRequested)
            {
                return true;
            }

            return false;
        }
    }
}
