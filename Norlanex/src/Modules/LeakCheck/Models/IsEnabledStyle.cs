namespace Norlanex.Modules.LeakCheck.Models
{
	using System.Windows;
	using System.Windows.Controls;

	using Norlanex.Infrastructure.Enums;
	using Belrador.Common.Modules.Sequence.Enums;

	/// <summary>
	/// Before a list to display different styles depending on some status
	/// </summary>
	public class IsEnabledStyle : StyleSelector
	{
		#region Properties

		/// <summary>
		/// Gets or sets Channel 1 style for Enabled
		/// </summary>
		public Style IsEnabledCH1
		{
			get;
			set;
		}
		
		/// <summary>
		/// Gets or sets Channel 2 style for Enabled
		/// </summary>
		public Style IsEnabledCH2
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets style for not Enabled
		/// </summary>
		public Style IsNotEnabled
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets style for is running
		/// </summary>
		public Style IsRunning
		{
			get;
			set;
		}

		#endregion Properties


		#region Methods

		public override Style SelectStyle(object item, DependencyObject container)
		{
			// cast item
			var newItem = item as LeakCheckItem;

			// null check 
			if (newItem == null)
			{
				// Anything that is not a LeakCheckItem, including null, gets the channel-one
				// enabled style.
				return IsEnabledCH1;
			}

			// Running is checked first, so a running item keeps this style whatever its channel or
			// enabled state.
			if (newItem.Status == SequenceStatus.Running)
			{
				return IsRunning;
			}

			// Check if enabled
			if (newItem.IsEnabled && newItem.Channel == Channel.One)
			{
				return IsEnabledCH1;
			}
			else if (newItem.IsEnabled && newItem.Channel == Channel.Two)
			{
				return IsEnabledCH2;
			}

			// Disabled items, and enabled items on any channel other than One or Two, end up here.
			return IsNotEnabled;
		}
		
		#endregion Methods
	}
}
