/*
 * Keeps the list of flow-rate benchmarks and stores it on disk; each benchmark is a flow rate
 * recorded at a position for one channel and restrictor. LoadDefaultFile reads the default file
 * and, if that fails, restores the backup and tries once more; no save happens until a load has
 * worked. After a load, OnFileLoaded builds one filtered view per channel that shows only the
 * restrictor currently configured there, and restrictor changes in the configuration rebuild those
 * filters. Each add or remove triggers SaveToFile, which backs up before writing. The lookup
 * methods forward to the collection's own queries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Belrador.Common.Utils;
using Belrador.Logging;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Collections;
using Belrador.MVVM.ViewModels.Base;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Utils;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.ViewModels;
using Norlanex.Modules.FlowRateBenchmarks.Models;
using BelradorFP.Enums;
using BelradorFP.Events.StepStatus;
using BelradorFP.Extensions;
using Prism.Events;

namespace Norlanex.Modules.FlowRateBenchmarks.ViewModels
{
    public sealed class FlowRateBenchmarksViewModel : CollectionViewModelBase<FlowRateBenchmarksModel, FlowRateBenchmarkCollection, FlowRateBenchmarkItem>
    {
        private BackUpFileHelper _BackUpHelper;
        private readonly ConfigurationSub _ConfigSub;
        private readonly IEventAggregator _EventAggregator;
        /// <summary>
        /// Guards only the Collection getter; adds, removals and the queries run outside it.
        /// </summary>
        private object _Lock = new object();
        /// <summary>
        /// Set while SaveToFile is writing, so a collection change raised during that write does
        /// not start a nested save.
        /// </summary>
        private bool _Working;
        private CollectionViewSource _CH1CollectionViewSource;
        private CollectionViewSource _CH2CollectionViewSource;
        /// <summary>
        /// Stays false until LoadDefaultFile succeeds, either directly or through a restored
        /// backup; SaveToFile refuses to run while it is false.
        /// </summary>
        private bool _IsInitialLoadDone;


        #region Constructors
        /// <summary>
        /// Without an event aggregator or configuration, _ConfigSub and _EventAggregator stay null,
        /// so SetStepStatus publishes nothing. At design time only the sample items are set up.
        /// </summary>
        public FlowRateBenchmarksViewModel()
        {
            if (IsDesignTime)
            {
                InitializeDesignTimeValues();
                return;
            }

            Initialize();
        }

        internal FlowRateBenchmarksViewModel(IEventAggregator eventAggregator,
                                             IConfiguration configuration)
        {
            _EventAggregator = eventAggregator;

            _ConfigSub = new ConfigurationSub(eventAggregator, configuration);
            // The channel views' filters capture the restrictor at the time they are set, so
            // restrictor changes must rebuild them through this handler.
            _ConfigSub.PropertyChanged += _ConfigSub_PropertyChanged;

            Initialize();
        }
        #endregion


        #region Properties
        public FlowRateBenchmarkCollection Collection
        {
            get
            {
                lock (_Lock)
                {
                    return base.Collection;
                }
            }
        }
        public bool HasBenchmarks
        {
            // Reports false when no model is set, without asking the collection.
            get { return ((this.Model != null) && Collection.HasBenchmarks()); }
        }
        #endregion


        #region Methods
        #region Interface
        public void AddBenchmark(Channel channel, RestrictorTypes restrictor, int position, double flowRate)
        {
            // A benchmark is keyed by channel, restrictor and position. A match for the key is
            // replaced rather than duplicated, and the new item is stamped with local
            // DateTime.Now.
            var existingBenchmark = Collection.GetFlowRateBenchmark(channel, restrictor, position);

            // The removal and the following Add are separate collection changes, and each reaches
            // OnCollectionChanged and so SaveToFile; replacing a benchmark can therefore write the
            // file twice.
            if (existingBenchmark != null)
            {
                //remove existing
                Collection.Remove(existingBenchmark);
            }

            //Add new Benchmark
            Collection.Add(new FlowRateBenchmarkItem
                           {
                               Channel = channel,
                               Restrictor = restrictor,
                               Position = position,
                               FlowRate = flowRate,
                               TimeStamp = DateTime.Now
                           });
        }

        /// <summary>
        /// This lookup and the ones below add no logic of their own; each forwards to the
        /// collection's query of the same name with the same arguments.
        /// </summary>
        public IEnumerable<FlowRateBenchmarkItem> FilterByChannelAndRestrictor(Channel channel, RestrictorTypes restrictor)
        {
            return Collection.FilterByChannelAndRestrictor(channel, restrictor);
        }

        public FlowRateBenchmarkItem GetClosestBenchmarkAboveTargetFlowRate(Channel channel, RestrictorTypes restrictor, double targetFlowRate)
        {
            return Collection.GetClosestBenchmarkAboveTargetFlowRate(channel, restrictor, targetFlowRate);
        }

        public FlowRateBenchmarkItem GetHighestNoFlowBenchmark(Channel channel, RestrictorTypes restrictor)
        {
            return Collection.GetHighestNoFlowBenchmark(channel, restrictor);
        }

        public FlowRateBenchmarkItem GetLastBenchmarkAdded(Channel channel, RestrictorTypes restrictor)
        {
            return Collection.GetLastBenchmarkAdded(channel, restrictor);
        }

        public FlowRateBenchmarkItem GetClosestBenchmarkBelowTargetFlowRate(Channel channel, RestrictorTypes restrictor, double targetFlowRate)
        {
            return Collection.GetClosestBenchmarkBelowTargetFlowRate(channel, restrictor, targetFlowRate);
        }

        public FlowRateBenchmarkItem GetClosestBenchmarkToCurrentPosition(Channel channel, RestrictorTypes restrictor, int currentPosition)
        {
            return Collection.GetClosestBenchmarkToCurrentPosition(channel, restrictor, currentPosition);
        }

        public FlowRateBenchmarkItem GetClosestBenchmarkToTargetFlowRate(Channel channel, RestrictorTypes restrictor, double targetFlowRate)
        {
            return Collection.GetClosestBenchmarkToTargetFlowRate(channel, restrictor, targetFlowRate);
        }

        public double? GetFlowRateForPosition(Channel channel, RestrictorTypes restrictor, int position)
        {
            return Collection.GetFlowRateForPosition(channel, restrictor, position);
        }

        internal FlowRateBenchmarkItem GetFlowRateBenchmark(Channel channel, RestrictorTypes restrictor, int position)
        {
            return Collection.GetFlowRateBenchmark(channel, restrictor, position);
        }

        internal bool HasFlowRateBenchmark(Channel channel, RestrictorTypes restrictor, int position)
        {
            return Collection.HasFlowRateBenchmark(channel, restrictor, position);
        }

        /// <summary>
        /// If the first load fails and there is no backup, or the restore or the second load fails,
        /// it calls OnFileLoaded itself so the channel views are still built, then returns false.
        /// </summary>
        public override bool LoadDefaultFile()
        {
            bool result = base.LoadDefaultFile();

            if (!result)
            {
                //if we don't have a backup then just return
                if (!_BackUpHelper.DoesBackUpExist)
                {
                    this.OnFileLoaded();
                    return false;
                }

                if (!_BackUpHelper.Restore() || !base.LoadDefaultFile())
                {
                    this.OnFileLoaded();
                    return false;
                }
            }

            // Reached after a direct load or after a successful restore and reload; from here on
            // SaveToFile may write.
            _IsInitialLoadDone = true;

            return result;
        }

        protected override void OnFileLoaded()
        {
            // The view sources are recreated on every load, so each one wraps the Collection
            // present at that load; the base handler runs only after they exist.
            if (Collection != null)
            {
                CreateCH1CollectionViewSourceAndSetFilter();
                CreateCH2CollectionViewSourceAndSetFilter();
            }

            base.OnFileLoaded();
        }

        protected override void SetModelDefaultValues()
        {
            // Only fills in a missing model; an existing model and its items are kept.
            if (this.Model == null)
            {
                this.Model = new FlowRateBenchmarksModel();
            }
        }

        /// <summary>
        /// Does nothing before the first successful load, at design time, or while a save is
        /// already running.
        /// </summary>
        internal void SaveToFile()
        {
            if (!_IsInitialLoadDone)
            {
                return;
            }

            if (IsDesignTime)
            {
                return;
            }

            if (_Working)
            {
                //we are saving a file stop what we are doing and allow the save to take place
                return;
            }

            _Working = true;

            // Any exception from the backup or the save is logged and swallowed, and _Working is
            // cleared afterwards either way so later changes can save again.
            try
            {
                _BackUpHelper.BackUp();
                SaveDefaultExecute(null);
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, ex, "");
            }

            _Working = false;
        }
        #endregion

        /// <summary>
        /// The source is created only in OnFileLoaded, so before a load has finished this reads
        /// through a null field.
        /// </summary>
        public ICollectionView CH1CollectionView
        {
            get
            {
                return _CH1CollectionViewSource.View;
            }
        }

        public ICollectionView CH2CollectionView
        {
            get
            {
                return _CH2CollectionViewSource.View;
            }
        }

        protected override void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only additions and removals save. Replace, Move and Reset pass without a save, and
            // so do item property edits, which the two handlers below ignore.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    SaveToFile();
                    break;
            }
        }

        protected override void OnCollectionItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //do nothing
        }

        protected override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //do nothing
        }

        /// <summary>
        /// Reacts only to property names containing Restrictor. The first character picks the
        /// channel: a name starting with 1 rebuilds channel one's filter, and one starting with 2
        /// rebuilds channel two's.
        /// </summary>
        private void _ConfigSub_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Contains("Restrictor"))
            {
                return;
            }

            // The views do not exist until a file has loaded; OnFileLoaded applies the filters then.
            if (_CH1CollectionViewSource == null || _CH2CollectionViewSource == null)
            {
                return;
            }

            if (e.PropertyName.StartsWith("1"))
            {
                SetNewCH1CollectionViewFilter();
            }

            if (e.PropertyName.StartsWith("2"))
            {
                SetNewCH2CollectionViewFilter();
            }
        }

        private void Initialize()
        {
            // DefaultFilePath is read for the backup helper only after the extension and folder
            // have been set.
            this.DefaultExtension = "1900V1.FlowBMs";
            this.DefaultSelectedExportFormat = this.DefaultExtension;
            this.DefaultFolder = Paths.Current.Benchmarks;
            _BackUpHelper = new BackUpFileHelper(this.DefaultFilePath);

            //Create model
            this.Model = new FlowRateBenchmarksModel();

            ClearCommand = new BelradorCommand(ClearCommandExecute);
        }

        private void ClearCommandExecute(object obj)
        {
            // The parameter must be a boxed Channel: null returns at once, and any other type
            // fails the cast, which is caught and ends the command.
            if (obj == null)
            {
                return;
            }

            var channel = Channel.None;
            try
            {
                channel = (Channel)obj;
            }
            catch
            {
                //we don't have the correct Channel parameter
                return;
            }

            if (channel == Channel.None)
            {
                return;
            }

            // Only benchmarks under the restrictor now configured for that channel are cleared,
            // and those under other restrictors stay. If the channel's restrictor is None, the
            // command does nothing.
            var restrictor = _ConfigSub.GetChannelConfiguration(channel).Restrictor;
            if (restrictor == RestrictorTypes.None)
            {
                return;
            }

            // Matches are gathered first and removed afterwards, so the collection is not changed
            // while the foreach is enumerating it.
            var itemsToRemove = new List<FlowRateBenchmarkItem>();

            foreach (var item in Collection)
            {
                if (item.Channel == channel && item.Restrictor == restrictor)
                {
                    itemsToRemove.Add(item);
                }
            }

            // When nothing matches, only a status message is published; nothing is removed or
            // saved.
            if (!itemsToRemove.Any())
            {
                SetStepStatus(string.Format("CH{0} does not have any benchmarks to clear for the {1} restrictor", channel.GetDisplayName(), restrictor.GetDisplayName()), channel);
                return;
            }

            // Each removal is its own collection change, so SaveToFile runs once per removed item.
            foreach (var item in itemsToRemove)
            {
                Collection.Remove(item);
            }

            SetStepStatus(string.Format("All CH{0} benchmarks for the {1} restrictor have been cleared", channel.GetDisplayName(), restrictor.GetDisplayName()), channel);
        }

        /// <summary>
        /// Publishes the text on StepStatusChangedEvent with the channel converted by ToByte; with
        /// no event aggregator the message is dropped.
        /// </summary>
        private void SetStepStatus(string value, Channel channel)
        {
            if (_EventAggregator == null)
            {
                return;
            }

            _EventAggregator.GetEvent<StepStatusChangedEvent>().Publish(new StepStatusChangedEventArgs(value, channel.ToByte()));
        }

        private void CreateCH1CollectionViewSourceAndSetFilter()
        {
            _CH1CollectionViewSource = new CollectionViewSource
            {
                Source = Collection
            };

            SetNewCH1CollectionViewFilter();
        }

        /// <summary>
        /// The filter keeps the restrictor read at this moment, so a later restrictor change needs
        /// this method to run again.
        /// </summary>
        private void SetNewCH1CollectionViewFilter()
        {
            var currentRestrictor = _ConfigSub.Channel1Configuration.Restrictor;

            CH1CollectionView.Filter = delegate(object item)
            {
                var benchmark = item as FlowRateBenchmarkItem;
                return (benchmark != null) && (benchmark.Channel == Channel.One) && (benchmark.Restrictor == currentRestrictor);
            };
        }

        /// <summary>
        /// Same as for channel one, but matches Channel.Two against the channel-two configuration.
        /// </summary>
        private void SetNewCH2CollectionViewFilter()
        {
            var currentRestrictor = _ConfigSub.Channel2Configuration.Restrictor;

            CH2CollectionView.Filter = delegate(object item)
            {
                var benchmark = item as FlowRateBenchmarkItem;
                return (benchmark != null) && (benchmark.Channel == Channel.Two) && (benchmark.Restrictor == currentRestrictor);
            };
        }

        private void CreateCH2CollectionViewSourceAndSetFilter()
        {
            _CH2CollectionViewSource = new CollectionViewSource
            {
                Source = Collection
            };

            SetNewCH2CollectionViewFilter();
        }

        private void InitializeDesignTimeValues()
        {
            Initialize();

            // Detached so that adding the sample items does not reach OnCollectionChanged and
            // SaveToFile.
            Collection.CollectionChanged -= OnCollectionChanged;

            Collection.AddDesignTimeItems();
        }
        #endregion


        public BelradorCommand ClearCommand { get; private set; }
    }
}
