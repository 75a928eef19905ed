/*
 * Groups the three view models for one channel's calibration tab, all on one event aggregator. The
 * step-status view model gets the channel's byte id as its device id, matching the id
 * CS1200CalibrationViewModel filters on, and the channel's display name as its group name.
 */
namespace Norlanex.Modules.CS1200Calibration.ViewModels
{
    using Belrador.MVVM.Models;
    using Belrador.MVVM.Models.Base;
    using Belrador.MVVM.ViewModels.Base;

    using Norlanex.Infrastructure.Extensions;
    using Norlanex.Infrastructure.ViewModels;

    using Prism.Events;

    using System.ComponentModel;

    using Norlanex.Infrastructure.Enums;

    public class TabCS1200CalibrationViewModel : BelradorViewModelBase
    {
        internal TabCS1200CalibrationViewModel(IEventAggregator eventAggregator, Channel channel, ICollectionView collectionView)
            : base(eventAggregator)
        {
            // Set Id(s)
            this.ChannelId = channel.ToByte();

            // Create View Model Instances
            this.CS1200CalibrationViewModel = new CS1200CalibrationViewModel(eventAggregator, channel, collectionView);
            this.StepStatusAndPressureViewModel = new StepStatusAndPressureViewModel(eventAggregator, channel.ToByte(), channel.GetDisplayName());
            this.IsBusyViewModel = new CHIsBusyViewModel(eventAggregator, channel);
        }

        /// <summary>
        /// Byte form of the channel, the same value the step-status view model filters on.
        /// </summary>
        public byte ChannelId { get; private set; }

        public CS1200CalibrationViewModel CS1200CalibrationViewModel { get; private set; }

        public CHIsBusyViewModel IsBusyViewModel { get; private set; }

        public StepStatusAndPressureViewModel StepStatusAndPressureViewModel { get; private set; }
    }
}
