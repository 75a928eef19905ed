/*
 * Reports whether the two flow-professor units and the unicard are communicating, shown as Online
 * or Offline status icons, alongside the instrument configuration. A CommunicationViewModel
 * created with the test-mode setting supplies the booleans. Every PropertyChanged it raises is
 * re-raised here under the same name. IsFP1Communicating and the other icons refresh only because
 * their names match the source properties.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Models;
using Norlanex.Infrastructure.Utils;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Models.Instruments;
using Norlanex.Modules.Configuration.Models;
using Belrador.Common.Controls.Indicators;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System.ComponentModel;
using Norlanex.Properties;

namespace Norlanex.Modules.Diagnostics.ViewModels
{
	public class InstrumentStatusViewModel : EventAggregatorBindableBase
	{
		private readonly CommunicationViewModel _Communication;
		public InstrumentConfigurationViewModel Configuration { get; private set; }
		public StatusIcons IsFP1Communicating
		{
			get
			{
				return IsCommunicatingToStatusIconConverter(_Communication.IsFP1Communicating);
			}
		}
		public StatusIcons IsFP2Communicating 
		{
			get
			{
				return IsCommunicatingToStatusIconConverter(_Communication.IsFP2Communicating);
			}
		}
		public StatusIcons IsUnicardCommunicating 
		{
			get
			{
				return IsCommunicatingToStatusIconConverter(_Communication.IsUnicardCommunicating);
			}
		}

		#region Event Handlers
		private void _Communication_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Forwards every name without filtering; the icon properties rely on the source names
			// matching their own.
			this.RaisePropertyChanged(e.PropertyName);
		}
		#endregion Event Handlers

		#region Constructors
		public InstrumentStatusViewModel()
			: base(null)
		{ }
		internal InstrumentStatusViewModel(IEventAggregator eventAggregator, InstrumentConfigurationViewModel instrumentConfiguration, IConfiguration configuration)
			: base(eventAggregator)
		{
			this.Configuration = instrumentConfiguration;
			this._Communication = new CommunicationViewModel(this.EventAggregator, configuration, Settings.Default.IsTestMode);
			Initialize();
		}

		private void Initialize()
		{
			this._Communication.PropertyChanged += new PropertyChangedEventHandler(_Communication_PropertyChanged);
		}		
		#endregion Constructors

		private StatusIcons IsCommunicatingToStatusIconConverter(bool isCommunicating)
		{
			// true maps to Online and false to Offline.
			if (isCommunicating == true)
				return StatusIcons.Online;
			else
				return StatusIcons.Offline;
		}

	}
}
