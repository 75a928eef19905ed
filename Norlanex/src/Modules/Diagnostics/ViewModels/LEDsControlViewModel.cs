/*
 * Backs a diagnostics panel with four toggle commands. Two write a channel's sampling-light state
 * onto the instrument's LEDs object. The other two publish a relay-flag-changed event for channel
 * one or two through the event aggregator. All four share one CanExecute gate that follows the
 * communication view model's IsUnicardCommunicating flag. Initialize subscribes to that view
 * model's PropertyChanged, so the commands are re-queried whenever the flag changes. The
 * parameterless constructor leaves the commands, _LEDs and _Communication null.
 */
using System.ComponentModel;
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Events;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Models;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Instruments;
using Norlanex.Modules.Configuration.Models;
using Prism.Events;
using ProjProps = Norlanex.Properties.Settings;
using System;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
    public class LEDsControlViewModel : BelradorViewModelBase
    {
        #region Fields
        /// <summary>
        /// Created by this view model, not shared. Its IsUnicardCommunicating value decides whether
        /// any command may run.
        /// </summary>
        private readonly CommunicationViewModel _Communication;
        private readonly LEDs _LEDs;
        #endregion

        #region Constructors
        /// <summary>
        /// Sets up no fields, commands or subscriptions. The null checks in
        /// RaiseAllCanExecuteChanged and the LED execute methods allow for an instance built this
        /// way.
        /// </summary>
        public LEDsControlViewModel()
        {
            bool isDesignMode = IsDesignTime;
        }

        /// <summary>
        /// _Communication must exist before Initialize runs, because Initialize subscribes to its
        /// PropertyChanged. The test-mode setting is read once, here.
        /// </summary>
        internal LEDsControlViewModel(IEventAggregator eventAggregator, Instrument instrument, IConfiguration configuration) : base(eventAggregator)
        {
            _LEDs = instrument.LEDs;
            _Communication = new CommunicationViewModel(EventAggregator, configuration, ProjProps.Default.IsTestMode);

            Initialize();
        }

        #endregion

        #region Properties

        public BelradorCommand ToggleCH1LEDCommand { get; private set; }

        public BelradorCommand ToggleCH2LEDCommand { get; private set; }

        public BelradorCommand ToggleCH1RelayFlagCommand { get; private set; }

        public BelradorCommand ToggleCH2RelayFlagCommand { get; private set; }
        #endregion

        #region Private Methods
        /// <summary>
        /// Every other property name is ignored. Only the communication flag can change the
        /// commands' availability.
        /// </summary>
        private void _Communication_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsUnicardCommunicating"))
            {
                RaiseAllCanExecuteChanged();
            }
        }
        /// <summary>
        /// The argument is ignored. Every command is enabled exactly while the board is
        /// communicating.
        /// </summary>
        private bool CanExecute(object arg)
        {
            return _Communication.IsUnicardCommunicating;
        }

        private void Initialize()
        {
            ToggleCH1LEDCommand = new BelradorCommand(ToggleCH1LEDExecute, CanExecute, false);
            ToggleCH2LEDCommand = new BelradorCommand(ToggleCH2LEDExecute, CanExecute, false);
            ToggleCH1RelayFlagCommand = new BelradorCommand(ToggleCH1RelayFlagExecute, CanExecute, false);
            ToggleCH2RelayFlagCommand = new BelradorCommand(ToggleCH2RelayFlagExecute, CanExecute, false);
            _Communication.PropertyChanged += _Communication_PropertyChanged;
        }

        /// <summary>
        /// Each command is checked for null, so this can run before Initialize has created the
        /// commands.
        /// </summary>
        private void RaiseAllCanExecuteChanged()
        {
            if (ToggleCH1LEDCommand != null)
            {
                ToggleCH1LEDCommand.RaiseCanExecuteChanged();
            }
            if (ToggleCH2LEDCommand != null)
            {
                ToggleCH2LEDCommand.RaiseCanExecuteChanged();
            }
            if (ToggleCH1RelayFlagCommand != null)
            {
                ToggleCH1RelayFlagCommand.RaiseCanExecuteChanged();
            }
            if (ToggleCH2RelayFlagCommand != null)
            {
                ToggleCH2RelayFlagCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// The channel's display name is the filter that tells subscribers which channel's flag
        /// changed. Nothing is published when there is no event aggregator.
        /// </summary>
        private void RaiseRelayFlagChanged(bool value, Channel channel)
        {
            string filter = channel.GetDisplayName();
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<RelayFlagChangedEvent>().Publish(new RelayFlagChangedEventArgs(value, filter));
            }
        }

        /// <summary>
        /// arg carries the checked state from the view. A null arg is ignored. Convert.ToBoolean
        /// accepts a bool or the strings "True" and "False"; other strings throw.
        /// </summary>
        private void ToggleCH1RelayFlagExecute(object arg)
        {
            if (arg == null)
            {
                return;
            }

            bool isChecked = Convert.ToBoolean(arg);
            RaiseRelayFlagChanged(isChecked, Channel.One);
        }

        private void ToggleCH2RelayFlagExecute(object arg)
        {
            if (arg == null)
            {
                return;
            }

            bool isChecked = Convert.ToBoolean(arg);
            RaiseRelayFlagChanged(isChecked, Channel.Two);
        }

        /// <summary>
        /// Writes straight to the instrument's LEDs model. The light follows the checkbox value
        /// rather than flipping the current state.
        /// </summary>
        private void ToggleCH1LEDExecute(object arg)
        {
            if (ToggleCH1LEDCommand == null)
            {
                return;
            }

            if (arg == null)
            {
                return;
            }

            bool isChecked = Convert.ToBoolean(arg);
            _LEDs.IsCH1SamplingLightOn = isChecked;
        }

        private void ToggleCH2LEDExecute(object arg)
        {
            if (ToggleCH2LEDCommand == null)
            {
                return;
            }

            if (arg == null)
            {
                return;
            }

            bool isChecked = Convert.ToBoolean(arg);
            _LEDs.IsCH2SamplingLightOn = isChecked;
        }
        #endregion
    }
}
