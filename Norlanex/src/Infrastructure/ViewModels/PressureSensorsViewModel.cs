/*
 * Gives one entry point for the pressure at any channel position. It owns the regular sensors for
 * positions one and two and the MFC sensors for positions three to eight, and routes each request
 * to the right one.
 */
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Prism.Events;
using System;


namespace Norlanex.Infrastructure.ViewModels
{
    public sealed class PressureSensorsViewModel : BelradorViewModelBase
    {
        #region Constructors

        public PressureSensorsViewModel()
        {
            if (IsDesignTime) { }
        }

        /// <summary>
        /// Only this constructor creates the two sensor view models; the parameterless one leaves
        /// both properties unset.
        /// </summary>
        internal PressureSensorsViewModel(IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            RegularPressureSensors = new RegularPressureSensorsViewModel(eventAggregator);
            MFCPressureSensors = new MFCPressureSensorsViewModel(eventAggregator);
        }

        #endregion Constructors

        #region Public Properties

        public MFCPressureSensorsViewModel MFCPressureSensors { get; private set; }
        public RegularPressureSensorsViewModel RegularPressureSensors { get; private set; }

        #endregion Public Properties

        #region Methods - Public

        /// <summary>
        /// Routes by position range. For example, Two goes to RegularPressureSensors and Seven goes
        /// to MFCPressureSensors, so each child only gets positions it accepts.
        /// </summary>
        internal double GetPositionPressureReading(ChannelPosition position)
        {
            switch (position)
            {
                case ChannelPosition.One:
                case ChannelPosition.Two:

                    return RegularPressureSensors.GetPositionPressureReading(position);
                case ChannelPosition.Three:
                case ChannelPosition.Four:
                case ChannelPosition.Five:
                case ChannelPosition.Six:
                case ChannelPosition.Seven:
                case ChannelPosition.Eight:

                    return MFCPressureSensors.GetPositionPressureReading(position);

                default:
                    // Any position outside One to Eight is rejected here, before it reaches either
                    // child.
                    throw new NotSupportedException($"{nameof(GetPositionPressureReading)}: Position must be between 1 through 8");
            }
        }

        #endregion Methods - Public
    }
}
