using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using Belrador.IMS.Enums;
using Belrador.IMS.Extensions;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process;
using Norlanex.Infrastructure.Process.Steps;
using Norlanex.Models.Core;
using Norlanex.Modules.LeakTest.Models;
using Norlanex.Modules.LeakTest.Process.Steps;
using Norlanex.Modules.LeakTest.Process.SubProcesses;
using Norlanex.Modules.LeakTest.ViewModels;

namespace Norlanex.Modules.LeakTest.Process
{
    /// <summary>
    /// Runs one leak test on a channel: evacuates each selected position, optionally parks the
    /// rotary valve at the off-wait position, records pressure for the configured duration, then
    /// appends and saves the resulting items.
    /// </summary>
    internal sealed class LeakTestProcess : E1900ProcessBase<LeakTestParameters>
    {
        private readonly object _FileWriteLock = new object();
        /// <summary>
        /// The log path is fixed when the instance is created, so a later change to the current
        /// logs directory does not move this file.
        /// </summary>
        private readonly string _LogPath = Paths.Current.Logs + "LeakTestLog.txt";
        private readonly LeakTestCollectionViewModel _LeakTestCollectionViewModel;
        private readonly ObservableCollection<string> _LeakTestLog = new ObservableCollection<string>();
        private readonly object _LeakTestLogLock;
        /// <summary>
        /// Owned by the caller and filled here in the constructor; the read-only wrapper below
        /// exposes the same instance, so items added later still show up.
        /// </summary>
        private readonly ObservableCollection<LeakTestSelectionItem> _LeakTestSelectionItems;
        private readonly List<LeakTestSelectionItem> _ItemsToDo = new List<LeakTestSelectionItem>();
        private readonly bool _IsAutomatic;
        private int _MaxAttemptsOnFail;
        private string _OffWaitPosition;
        private double _TestDurationMins;
        private string _TestName;

        internal LeakTestProcess(CoreChannel core, LeakTestCollectionViewModel leakTestCollectionViewModel,
            ObservableCollection<LeakTestSelectionItem> leakTestSelectionItems)
            : base(core, "LeakTestProcess")
        {
            _LeakTestCollectionViewModel = leakTestCollectionViewModel;
            _LeakTestSelectionItems = leakTestSelectionItems;
            SelectedItems = new ObservableCollection<LeakTestSelectionItem>();
            // Must run before the read-only wrapper is built so that the wrapper starts with the
            // full list of positions.
            CreateLeakTestSelectionItems();

            LeakTestSelectionItems = new ReadOnlyObservableCollection<LeakTestSelectionItem>(_LeakTestSelectionItems);
            LeakTestLog = new ReadOnlyObservableCollection<string>(_LeakTestLog);
            // The parameters write to the same log, so the lock is the collection's own SyncRoot.
            _LeakTestLogLock = ((System.Collections.ICollection)_LeakTestLog).SyncRoot;

            // Lets WPF bindings read the log while steps append to it from other threads; anything
            // that writes to the log must take _LeakTestLogLock for this to hold.
            BindingOperations.EnableCollectionSynchronization(LeakTestLog, _LeakTestLogLock);

            // The settings start from the user parameters' defaults.
            var defaults = new LeakTestUserParameters();
            LeakTestName = defaults.LeakTestName;
            LeakTestDurationMins = defaults.LeakTestDurationMins;
            MaxAttemptsOnFail = defaults.MaxAttemptsOnFail;
            OffWaitPosition = defaults.OffWaitPosition.ConvertToEightPortPosition().AsString();
        }

        public int MaxAttemptsOnFail
        {
            set { SetProperty(ref _MaxAttemptsOnFail, value); }
            get { return _MaxAttemptsOnFail; }
        }

        public string OffWaitPosition
        {
            set { SetProperty(ref _OffWaitPosition, value); }
            get { return _OffWaitPosition; }
        }

        public double LeakTestDurationMins
        {
            set { SetProperty(ref _TestDurationMins, value); }
            get { return _TestDurationMins; }
        }

        public string LeakTestName
        {
            set { SetProperty(ref _TestName, value); }
            get { return _TestName; }
        }

        public ReadOnlyObservableCollection<string> LeakTestLog { get; }

        public ObservableCollection<LeakTestSelectionItem> SelectedItems { get; }

        public ReadOnlyObservableCollection<LeakTestSelectionItem> LeakTestSelectionItems { get; private set; }

        /// <summary>
        /// Adds one selection item per position of the channel's valve: a single-position layout
        /// gets only position One, eight positions One to Eight and sixteen One to Sixteen, as the
        /// sequence and leak check tables. A disabled channel gets none; any other layout throws.
        /// </summary>
        private void CreateLeakTestSelectionItems()
        {
            if (ChannelConfiguration.IsNullOrDisabled())
            {
                return;
            }

            if (ChannelConfiguration.IsSinglePosition())
            {
                _LeakTestSelectionItems.Add(new LeakTestSelectionItem(Channel, ChannelPosition.One, GetManifoldVolume(ChannelPosition.One)));

                return;
            }

            if (ChannelConfiguration.IsEightPosition())
            {
                foreach (ChannelPosition position in Enum.GetValues(typeof(ChannelPosition)))
                {
                    // Enum.GetValues returns values in ascending order, so every value below One
                    // (None) is skipped.
                    if (position < ChannelPosition.One)
                    {
                        continue;
                    }

                    _LeakTestSelectionItems.Add(new LeakTestSelectionItem(Channel, position, GetManifoldVolume(position)));

                    // The check runs after the add, so the loop stops once Eight, the valve's last
                    // port, is added. This gives One through Eight.
                    if (position >= ChannelPosition.Eight)
                    {
                        return; // Don't want to grab more positions than exist
                    }
                }

                return;
            }

            if (ChannelConfiguration.IsSixteenPosition())
            {
                foreach (ChannelPosition position in Enum.GetValues(typeof(ChannelPosition)))
                {
                    if (position < ChannelPosition.One)
                    {
                        continue;
                    }

                    // No upper bound here: every enum value from One upward is added.
                    // Get1916PositionVolume throws for anything past Sixteen.
                    _LeakTestSelectionItems.Add(new LeakTestSelectionItem(Channel, position,
                        GetManifoldVolume(position)));
                }

                return;
            }

            throw new Exception("Invalid channel configuration - CreateLeakTestSelectionItems");
        }

        /// <summary>
        /// Returns the volume for a position under the current layout. A single position uses the
        /// restrictor assembly volume, eight positions use a flat 0.5, and sixteen positions use a
        /// per-position table.
        /// </summary>
        private double GetManifoldVolume(ChannelPosition position)
        {
            if (ChannelConfiguration.IsSinglePosition())
            {
                return ChannelConfiguration.AssemblyVolumeML(Core.Configuration.RestrictorAssembly);
            }

            if (ChannelConfiguration.IsEightPosition())
            {
                return 0.5;
            }

            if (ChannelConfiguration.IsSixteenPosition())
            {
                return Get1916PositionVolume(position);
            }

            throw new Exception("Invalid channel configuration - GetManifoldVolume");
        }

        /// <summary>
        /// Fixed table of volumes for the sixteen-position layout. Positions Six, Seven, Ten and
        /// Eleven are 1.3 and the other listed positions are 2.3. Any other value throws.
        /// </summary>
        private double Get1916PositionVolume(ChannelPosition position)
        {
            switch (position)
            {
                case ChannelPosition.One:
                case ChannelPosition.Two:
                case ChannelPosition.Three:
                case ChannelPosition.Four:
                case ChannelPosition.Five:
                case ChannelPosition.Eight:
                case ChannelPosition.Nine:
                case ChannelPosition.Twelve:
                case ChannelPosition.Thirteen:
                case ChannelPosition.Fourteen:
                case ChannelPosition.Fifteen:
                case ChannelPosition.Sixteen:
                    return 2.3;
                case ChannelPosition.Six:
                case ChannelPosition.Seven:
                case ChannelPosition.Ten:
                case ChannelPosition.Eleven:
                    return 1.3;
                default:
                    throw new Exception($"Invalid channel position - Get1916PositionVolume");
            }
        }

        /// <summary>
        /// Takes a snapshot of the current settings for a single run. Later edits to these
        /// properties do not reach a run already in progress. The log collection is passed by
        /// reference, so steps write into the same list the UI displays.
        /// </summary>
        protected override LeakTestParameters BuildParameters()
        {
            return new LeakTestParameters(Core.Configuration.ShallowCloneOfUnderLyingModel(), Core.Channel,
                ProcessStatusPublisher)
            {
                LeakTestDurationMins = LeakTestDurationMins,
                OffWaitPosition = OffWaitPosition,
                LeakTestName = LeakTestName,
                MaxAttemptsOnFail = MaxAttemptsOnFail,
                TestStartTime = DateTime.Now,
                LeakTestLog = _LeakTestLog
            };
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            // A run that failed, in a step or here, shows its error instead.
            SetStatus(Exception == null ? $"Channel {ChannelName} Leak Test Completed" : Exception.Message);
        }

        /// <summary>
        /// Always returns true. Any exception is turned into a status message and kept as the
        /// run's exception, and CleanUp runs on both the success and failure paths.
        /// </summary>
        protected override bool PerformProcess(object arg)
        {
            try
            {
                LeakTestParameters parameters = BuildParameters();

                string logEntry = $"Starting CH {ChannelName} Leak Test";
                parameters.AddEntryToLeakTestLog($"{DateTime.Now} - {logEntry}");

                // Positions are evacuated one at a time in ascending order, whatever order they
                // were selected in; only those evacuated are recorded.
                _ItemsToDo.Clear();
                _ItemsToDo.AddRange(SelectedItems.OrderBy(q => q.Position));
                foreach (var item in _ItemsToDo)
                {
                    if (parameters.IsCancelled)
                    {
                        break;
                    }

                    parameters.Position = item.Position;
                    RunSubProcess(new MoveToPositionAndEvacuateSubProcess(Core), parameters);
                    if (!parameters.IsCancelled)
                    {
                        parameters.EvacuatedPositions.Add(item.Position);
                    }
                }

                // Only eight-position channels park: the sixteen-position valve has no off position.
                if (parameters.ChannelConfiguration.IsEightPosition())
                {
                    if (!parameters.IsCancelled)
                    {
                        parameters.AddEntryToLeakTestLog($"{DateTime.Now} - Moving to Off Wait Position {parameters.OffWaitPosition} ...");
                    }

                    // The target must be set on the parameters before MoveRotaryValve is created,
                    // because the step reads it from there.
                    parameters.RotaryValveTargetPosition = parameters.OffWaitPosition;
                    RunStep(new MoveRotaryValve(Core, parameters), false);

                    if (!parameters.IsCancelled)
                    {
                        parameters.AddEntryToLeakTestLog($"{DateTime.Now} - Moving to Off Wait Position {parameters.OffWaitPosition} DONE");
                    }
                }

                if (parameters.ChannelConfiguration.IsSixteenPosition())
                {
                    RunStep(new WaitAndRecordPressure(Core, parameters), false);
                }
                else
                {
                    RunStep(new WaitAndRecordPressure(Core, parameters), false);
                }

                // Runs even after a cancellation, so whatever items were collected up to that
                // point are still appended and saved.
                LogResults(parameters);

            }
            catch (Exception ex)
            {
                Exception = ex;
                SetStatus(ex.Message);
            }

            CleanUp();
            return true;
        }

        private void LogResults(LeakTestParameters parameters)
        {
            // The new items are added to the collection before the collection is saved, so the
            // save includes them.
            _LeakTestCollectionViewModel.AddRange(parameters.LeakTestItems);
            _LeakTestCollectionViewModel.SaveToFile();
        }
    }
}
