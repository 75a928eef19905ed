/*
 * Wraps one channel's LeakTestProcess for the tab. The name, duration, attempt count and off-wait
 * position read and write the process's fields directly, so nothing is copied or synchronized. The
 * selection items, log and commands are the process's own objects. The results tree reads the
 * shared LeakTestCollection, filtered through the same channel configuration the tab uses.
 */
using System.Collections.ObjectModel;
using Belrador.Common.Modules.Process.Commands;
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Modules.LeakTest.Events;
using Norlanex.Modules.LeakTest.Models;
using Norlanex.Modules.LeakTest.Process;
using Prism.Events;

namespace Norlanex.Modules.LeakTest.ViewModels
{
	/// <summary>
	/// Tab for running a leak test on one channel: the channel's process settings, positions, log
	/// and commands, and its stored results. The parameterless constructor only provides
	/// design-time values.
	/// </summary>
	public sealed class TabLeakTestRunViewModel : BelradorViewModelBase
	{
		/// <summary>
		/// _Process and LeakTestTree stay null here. Only ChannelName and a default channel
		/// configuration are set.
		/// </summary>
		public TabLeakTestRunViewModel()
		{
			ChannelName = $"Leak Test Design Time";
			_ChannelConfigurationSub = new ChannelConfigurationSub();
		}
		internal TabLeakTestRunViewModel(
			IEventAggregator eventAggregator,
			Channel channel,
			IChannelConfiguration channelConfiguration,
			LeakTestProcess leakTestProcess,
			LeakTestCollection leakTestCollection)
			: base(eventAggregator)
		{
			ChannelName = $"Channel {channel.GetDisplayName()} Leak Test";
			// The same configuration object is passed to the tree at 241, so the tab and its
			// results tree refer to one channel.
			_ChannelConfigurationSub = new ChannelConfigurationSub(
				eventAggregator,
				channel,
				channelConfiguration);
			_Process = leakTestProcess;
			LeakTestTree = new LeakTestTreeViewModel(eventAggregator, _ChannelConfigurationSub, leakTestCollection);
		}
		
		public string ChannelName { get; }

		public string LeakTestName
		{
			get { return _Process.LeakTestName; }
			set { _Process.LeakTestName = value; }
		}

		public double LeakTestDurationMins
		{
			get { return _Process.LeakTestDurationMins; }
			set { _Process.LeakTestDurationMins = value; }
		}

		public int MaxAttemptsOnFail
		{
			get { return _Process.MaxAttemptsOnFail; }
			set { _Process.MaxAttemptsOnFail = value; }
		}

		public string OffWaitPosition
		{
			get { return _Process.OffWaitPosition; }
			set { _Process.OffWaitPosition = value; }
		}

		/// <summary>
		/// The selection list is read-only here. Choices are made through SelectedItems, which the
		/// process owns.
		/// </summary>
		public ReadOnlyObservableCollection<LeakTestSelectionItem> LeakTestSelectionItems { get { return _Process.LeakTestSelectionItems; } }

		/// <summary>
		/// The process's own collection, so the grid's selection reaches the run directly.
		/// </summary>
		public ObservableCollection<LeakTestSelectionItem> SelectedItems { get { return _Process.SelectedItems; } }

		public ReadOnlyObservableCollection<string> LeakTestLog { get { return _Process.LeakTestLog; } }

		/// <summary>
		/// The process itself serves as the command set, so the tab's buttons drive the run
		/// directly.
		/// </summary>
		public IProcessCommands ProcessCommands { get { return _Process; } }

		public LeakTestTreeViewModel LeakTestTree { get; }

		readonly LeakTestProcess _Process;

		readonly ChannelConfigurationSub _ChannelConfigurationSub;
	}
}
