/*
 * Builds a tree of one channel's stored leak tests, grouped by day. A cache of TreeItems is filled
 * from the repository: first on a background task at construction, then on the caller's thread
 * before each command, each time reading only tests that started after _LastCachedDate. Each
 * command refreshes the cache, clears and disposes the current headers, picks items (all, today's,
 * or filtered), and groups them into TreeHeaders. Subclasses handle tree-item selection through
 * the event-aggregator subscription made at start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Belrador.Common.Modules.Navigation.Utils;
using Belrador.Logging;
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Configuration.ViewModels.Channel;
using Norlanex.Modules.LeakTest.Events;
using Norlanex.Modules.LeakTest.Models;
using Prism.Events;

namespace Norlanex.Modules.LeakTest.ViewModels
{
	public abstract class TreeViewModelBase : BelradorViewModelBase
	{
		/// <summary>
		/// Design-time path: there is no aggregator, so no selection subscription is made. The
		/// channel is One with its default configuration, and the collection is empty.
		/// </summary>
		public TreeViewModelBase()
			: this(null, new ChannelConfigurationSub(null, Channel.One, ChannelConfigurationFactory.CreateDefault(Channel.One)), new LeakTestCollection())
		{ }

		readonly List<TreeItem> _TreeItemCache = new List<TreeItem>();
		internal TreeViewModelBase(
			IEventAggregator eventAggregator,
			ChannelConfigurationSub channelConfiguration,
			LeakTestCollection leakTestCollection)
			: base(eventAggregator)
		{
			_LeakTestDataStore = new LeakTestDataRepository(leakTestCollection);

			TreeHeaders = new ObservableCollection<TreeHeader>();

			Filter = channelConfiguration.Channel.GetDisplayName();
			// This must be set before Initialize, because the background fill reads the channel to
			// choose which tests to cache.
			_ChannelConfiguration = channelConfiguration;

			Initialize();
		}

		public bool AnyCachedTreeItems => _TreeItemCache.Any();
		public DateTime? EndDate { get; set; }
		public BelradorCommand GetAllItemsCommand { get; private set; }
		public BelradorCommand GetFilteredItemsCommand { get; private set; }
		public BelradorCommand GetRecentItemsCommand { get; private set; }
		public bool HasItems => TreeHeaders.Any();
		public bool NewItemsAvailable
		{
			get => _NewItemsAvailable;
			private set => SetProperty(ref _NewItemsAvailable, value);
		}
		public DateTime? StartDate { get; set; }
		public string TestName { get; set; }
		public ObservableCollection<TreeHeader> TreeHeaders { get; private set; }
		protected string Filter { get; private set; }
		public IEnumerable<TreeItem> GetAllCachedTreeItems()
		{
			// Returns a copy, so callers can enumerate it while the cache grows.
			return new List<TreeItem>(_TreeItemCache);
		}

		protected void ClearTreeHeaders()
		{
			if (!TreeHeaders.Any())
			{
				return;
			}

			// The headers are copied first, so each is disposed only after it has left the bound
			// collection.
			var headersCopy = new List<TreeHeader>(TreeHeaders);
			TreeHeaders.Clear();
			headersCopy.ForEach(q => q.Dispose());
		}
		protected IEnumerable<TreeHeader> CreateTreeHeaders(IEnumerable<TreeItem> treeItems)
		{
			if (treeItems == null || !treeItems.Any())
			{
				return null;
			}

			// Days are listed newest first, and items within a day are also newest first. For
			// example, runs at 09:00 and 14:00 on one day plus one run two days earlier give two
			// headers: the later day first, with 14:00 above 09:00. Header text follows the
			// current culture's short date.
			var grouping = treeItems.GroupBy(q => q.Date.Date).OrderByDescending(q => q.Key);

			var list = new List<TreeHeader>();
			foreach (var group in grouping)
			{
				var headerText = group.Key.ToShortDateString();
				var treeHeader = new TreeHeader(headerText, group.Key);
				group.OrderByDescending(q => q.Date).ToList().ForEach(q => treeHeader.AddTreeItem(q));
				list.Add(treeHeader);
			}
			return list;
		}
		protected virtual void GetAllItemsExecute(object o)
		{
			RefreshTreeCache();
			ClearTreeHeaders();
			// This returns before UpdateHasItemsAndResetNewItemsAvailable, so HasItems is not
			// re-raised and NewItemsAvailable is not reset.
			if (!AnyCachedTreeItems)
			{
				return;
			}

			var headers = CreateTreeHeaders(GetAllCachedTreeItems());
			UpdateTreeHeaders(headers);
			UpdateHasItemsAndResetNewItemsAvailable();
		}
		protected IEnumerable<LeakTestData> GetAllLeakTestsWithATestStartTimeGreaterThan(DateTime? testStartTime)
		{
			if (!testStartTime.HasValue)
			{
				return _LeakTestDataStore.GetAll();
			}

			return _LeakTestDataStore.GetAllAfterThisStartTime(testStartTime.Value);
		}
		protected virtual void GetFilteredItemsExecute(object o)
		{
			RefreshTreeCache();
			ClearTreeHeaders();
			if (!AnyCachedTreeItems)
			{
				return;
			}

			var filteredCopy = new List<TreeItem>();

			// hasValue records whether filteredCopy already holds a result. Each set criterion
			// narrows the previous result. If no criterion is set, the list stays empty and no
			// headers are shown.
			var hasValue = false;
			if (StartDate.HasValue)
			{
				// Each item's day at midnight is compared with StartDate as given, so a StartDate
				// with a time of day excludes items from that same day.
				filteredCopy = (from q in GetAllCachedTreeItems()
								where q.Date.Date >= StartDate.Value
								select q).ToList();
				hasValue = true;
			}

			if (EndDate.HasValue)
			{
				if (hasValue)
				{
					filteredCopy = (from q in filteredCopy
									where q.Date.Date <= EndDate.Value
									select q).ToList();
				}
				else
				{
					filteredCopy = (from q in GetAllCachedTreeItems()
									where q.Date.Date <= EndDate.Value
									select q).ToList();
					hasValue = true;
				}
			}

			if (!string.IsNullOrWhiteSpace(TestName))
			{
				// Matching is a case-insensitive substring test. For example, "seal" matches
				// "Valve SEAL 2".
				var testName = TestName.ToUpper();
				if (hasValue)
				{
					filteredCopy = (from q in filteredCopy
									where (q.Name.ToUpper().Contains(testName))
									select q).ToList();
				}
				else
				{
					filteredCopy = (from q in GetAllCachedTreeItems()
									where (q.Name.ToUpper().Contains(testName))
									select q).ToList();
					hasValue = true;
				}
			}

			var headers = CreateTreeHeaders(filteredCopy);

			UpdateTreeHeaders(headers);
			UpdateHasItemsAndResetNewItemsAvailable();
		}
		protected LeakTestData GetLeakTestDataById(Guid testId)
		{
			return _LeakTestDataStore.GetById(testId);
		}
		protected virtual void GetRecentItemsExecute(object obj)
		{
			RefreshTreeCache();
			ClearTreeHeaders();

			if (!AnyCachedTreeItems)
			{
				return;
			}

			var today = DateTime.Now;
			// Keeps items whose local calendar day is today.
			var recentItems = GetAllCachedTreeItems().Where(q => q.Date.Date == today.Date).ToList();

			if (recentItems != null && recentItems.Any())
			{
				var headers = CreateTreeHeaders(recentItems);
				UpdateTreeHeaders(headers);
			}
			UpdateHasItemsAndResetNewItemsAvailable();
		}
		protected TreeItem GetTreeItem(Guid id)
		{
			return _TreeItemCache.FirstOrDefault(q => q.Id == id);
		}
		protected void UnsubscribeFromTreeItemSelected()
		{
			if (EventAggregator == null)
			{
				return;
			}
			// There is nothing to release unless a subscription was made.
			if (_TreeItemSelectedSubscriptionToken == null)
			{
				return;
			}
			EventAggregator.GetEvent<TreeItemSelectedEvent>().Unsubscribe(_TreeItemSelectedSubscriptionToken);
		}
		protected void UpdateTreeHeaders(IEnumerable<TreeHeader> headers)
		{
			if (headers == null || !headers.Any())
			{
				return;
			}
			
			TreeHeaders.AddRange(headers);
		}

		private void Initialize()
		{
			GetAllItemsCommand = new BelradorCommand(GetAllItemsExecute);
			GetRecentItemsCommand = new BelradorCommand(GetRecentItemsExecute);
			GetFilteredItemsCommand = new BelradorCommand(GetFilteredItemsExecute);
			UpdateTreeCache();
			SubscribeToTreeItemSelected();
		}
		private void PopulateTreeCache(IEnumerable<LeakTestData> leakTests)
		{
			try
			{
				DateTime? lastCachedDate = null;
				foreach (var leakTest in leakTests)
				{
					// Tests already cached by id are skipped, so refilling never adds duplicates; the
					// tree holds only its own channel's tests.
					if (leakTest.Channel == _ChannelConfiguration.Channel && !_TreeItemCache.Any(q => q.Id == leakTest.TestId))
					{
						_TreeItemCache.Add(new TreeItem(EventAggregator, leakTest));
						// Tracks the latest start time among the tests added in this pass.
						if (lastCachedDate == null || lastCachedDate < leakTest.TestStartTime)
						{
							lastCachedDate = leakTest.TestStartTime;
						}
					}
				}
				// If a pass adds nothing, this becomes null, so the next refresh reads every test
				// again and relies on the id check to skip them.
				_LastCachedDate = lastCachedDate;
			}
			catch (Exception exception)
			{
				// Errors are logged and swallowed. Items added before the failure stay in the
				// cache, and _LastCachedDate keeps its old value.
				DebugLog.WriteToLog(Paths.Current.Logs, exception);
				Trace.WriteLine(exception.Message);
				Trace.WriteLine(exception.StackTrace);
			}
		}
		/// <summary>
		/// Adds the tests stored since the last fill on the caller's thread, so the command that
		/// follows also shows a run made after the start.
		/// </summary>
		private void RefreshTreeCache()
		{
			PopulateTreeCache(GetAllLeakTestsWithATestStartTimeGreaterThan(_LastCachedDate));
		}
		private void SubscribeToTreeItemSelected()
		{
			if (EventAggregator != null)
			{
				// The token is kept for UnsubscribeFromTreeItemSelected.
				_TreeItemSelectedSubscriptionToken = EventAggregator.GetEvent<TreeItemSelectedEvent>().Subscribe(OnTreeItemSelectedCallBack);
			}
		}
		private void UpdateHasItemsAndResetNewItemsAvailable()
		{
			RaisePropertyChanged(nameof(HasItems));
			NewItemsAvailable = false;
		}
		private void UpdateTreeCache()
		{
			var leakTests = GetAllLeakTestsWithATestStartTimeGreaterThan(_LastCachedDate);
			if (leakTests == null || !leakTests.Any())
			{
				return;
			}

			// The initial fill runs off the constructing thread, so the cache may still be empty
			// when the first command runs; RefreshTreeCache covers that.
			Task.Run(() =>
			{
				PopulateTreeCache(leakTests);
			});
		}

		readonly ChannelConfigurationSub _ChannelConfiguration;
		DateTime? _LastCachedDate;
		readonly LeakTestDataRepository _LeakTestDataStore;
		bool _NewItemsAvailable;

		SubscriptionToken _TreeItemSelectedSubscriptionToken;

		/// <summary>
		/// Subclasses decide what a selected tree item shows; this is called for every
		/// TreeItemSelectedEvent published on the aggregator.
		/// </summary>
		protected abstract void OnTreeItemSelectedCallBack(TreeItemSelectedEventArgs obj);
	}
}
