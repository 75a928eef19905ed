using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Modules.LeakTest.Events;
using Norlanex.Modules.LeakTest.Models;
using Prism.Events;

namespace Norlanex.Modules.LeakTest.ViewModels
{
	/// <summary>
	/// One channel's stored leak tests, by date, and the series of the test selected in the tree.
	/// </summary>
	public sealed class LeakTestTreeViewModel : TreeViewModelBase
	{
		internal LeakTestTreeViewModel(
			IEventAggregator eventAggregator,
			ChannelConfigurationSub channelConfiguration,
			LeakTestCollection leakTestCollection)
			: base(eventAggregator, channelConfiguration, leakTestCollection)
		{
		}

		/// <summary>
		/// The selected test with its series of time and pressure, one per position; null when no
		/// test is selected.
		/// </summary>
		public LeakTestData SelectedLeakTest
		{
			get => _SelectedLeakTest;
			private set => SetProperty(ref _SelectedLeakTest, value);
		}

		/// <summary>
		/// Both channels' tree items publish on the same event; the property name carries the item's
		/// channel, so only this tree's items are taken. Deselecting the shown test clears it.
		/// </summary>
		protected override void OnTreeItemSelectedCallBack(TreeItemSelectedEventArgs obj)
		{
			if (obj.PropertyName != Filter)
			{
				return;
			}

			if (obj.Value)
			{
				SelectedLeakTest = GetLeakTestDataById(obj.Filter);
			}
			else if (SelectedLeakTest?.TestId == obj.Filter)
			{
				SelectedLeakTest = null;
			}
		}

		LeakTestData _SelectedLeakTest;
	}
}
