/*
 * Runs leak checks for one channel: either a canister check over the selected items, or a
 * restrictor check on the channel's position-one item. The string passed to PerformProcess chooses
 * which one runs. A canister run first queues the selected items on this channel that have not run
 * yet. It then takes the first queued item, prepares it once and performs the check, repeating the
 * check while retries are on and the last attempt asked for one. Each item gets fresh
 * LeakCheckParameters that all its sub-processes and steps share, and that carry results and
 * IsCancelled back.
 */
using Belrador.Common.Modules.Process;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Process;
using Norlanex.Models.Core;
using Norlanex.Modules.LeakCheck.Process.Parameters;
using Norlanex.Modules.LeakCheck.Process.SubProcesses;
using Norlanex.Modules.LeakCheck.ViewModels;
using BelradorFP.Enums;
using BelradorFP.Extensions;
using BelradorFP.Utils;
using System;
using System.Linq;

namespace Norlanex.Modules.LeakCheck.Process
{
    internal sealed class LeakCheckProcess : E1900ProcessBase<LeakCheckParameters>
    {
        #region Internal Constructors

        /// <summary>
        /// Subscribing here means every IsSelected change on the view model re-queries whether
        /// StartCommand can run, so the start control follows the current selection.
        /// </summary>
        internal LeakCheckProcess(CoreChannel core, LeakCheckViewModel leakCheckViewModel) : base(core, "LeakCheckProcess")
        {
            LeakCheckViewModel = leakCheckViewModel;
            LeakCheckViewModel.PropertyChanged += LeakCheckViewModel_PropertyChanged;
        }

        #endregion Internal Constructors

        #region Public Properties

        public LeakCheckViewModel LeakCheckViewModel { get; private set; }

        #endregion Public Properties

        #region Protected Methods

        /// <summary>
        /// Called once per canister item and once per restrictor run, so each gets its own
        /// parameters built from a shallow clone of the configuration as it stands at that moment.
        /// Retry and step-by-step settings therefore come from the configuration current when the
        /// item starts. The ballast is always DPA50SORB and the flow target is always 1.
        /// </summary>
        protected override LeakCheckParameters BuildParameters()
        {
            var _Configuration = Core.Configuration.ShallowCloneOfUnderLyingModel();
            // The total volume combines the channel's restrictor-assembly volume with the
            // DPA50SORB ballast volume and feeds the sample-interval calculation below.
            var _TotalVolumeML = GetCS1200CalibrationVolumeML(_Configuration.GetChannelConfiguration(Core.Channel), BallastTypes.DPA50SORB);

            // By definition, a leak check in Belrador 1900 needs to be checked at 1-LPM since the leak rate spec is defined at 1-LPM
            var _Parameters = new LeakCheckParameters(_Configuration, Core.Channel, base.ProcessStatusPublisher)
            {
                RetryFailedLeakChecks = _Configuration.LeakCheckConfiguration.RetryFailedLeakChecks,
                UseStepByStepGuide = _Configuration.LeakCheckConfiguration.UseStepByStepGuide,
                RequiredBallast = BallastTypes.DPA50SORB,
                Restrictor = _Configuration.GetChannelConfiguration(Core.Channel).Restrictor,
                TargetFlowRate = 1, // 1-LPM
                TotalVolumeML = _TotalVolumeML,
                TimeOfLastErrorMessage = DateTimeOffset.UtcNow,
            };

            // By definition, a leak check in Belrador 1900 is performed at 28,800 mL.
            _Parameters.SampleIntervalSecs = SampleIntervalCalculator.GetSampleIntervalSeconds(_Parameters.TotalVolumeML, _Parameters.TargetFlowRate,
                                                                                               constantClockLimitPercentOfMaxFlow: 0.02,
                                                                                               maxExpectedSampleVolumeML: 28800,
                                                                                               minSampleIntervalSeconds: 1);

            return _Parameters;
        }

        /// <summary>
        /// Reads the assembly volume for the configured restrictor assembly and the ballast's
        /// volume, then lets FlowProfessorMethods.GetTotalInstrumentVolume combine them; the
        /// remaining arguments are passed as fixed values.
        /// </summary>
        private double GetCS1200CalibrationVolumeML(Configuration.Models.Channel.IChannelConfiguration channelConfig, BallastTypes ballast)
        {
            var _AssemblyVolume = channelConfig.AssemblyVolumeML(Core.Configuration.RestrictorAssembly);
            var _BallastVolume = ballast.GetVolumeML();

            return FlowProfessorMethods.GetTotalInstrumentVolume(_AssemblyVolume, _BallastVolume, false, 0, false);
        }

        /// <summary>
        /// Only items on this channel still in Queue change: they go back to Blank and become
        /// editable, while Completed, Pending and InProcess items keep their state. Blank is in the
        /// not-run-yet set of ConvertSelectedBlankItemsToQueued, so the next canister run picks
        /// these items up again.
        /// </summary>
        protected override void CleanUp()
        {
            LeakCheckViewModel.SelectedItems
                              .Where(a => a.Status.Equals(Belrador.Common.Modules.Sequence.Enums.SequenceStatus.Queue) && a.Channel == Core.Channel)
                              .ToList()
                              .ForEach(item =>
                              {
                                  item.Status = Belrador.Common.Modules.Sequence.Enums.SequenceStatus.Blank;
                                  item.IsEnabled = true;
                              });

            base.CleanUp();

            SetStatus($"Channel {ChannelName} Leak Check Completed");
            base.CleanUp();
        }

        /// <summary>
        /// The argument is upper-cased before matching, so "canister" and "Canister" both select
        /// the canister branch. A null or unknown argument runs nothing and returns false. CleanUp
        /// runs here after whichever branch ran.
        /// </summary>
        protected override bool PerformProcess(object arg)
        {
            bool _IsStopped;

            switch ((arg as string)?.ToUpper())
            {
                case "CANISTER":
                    _IsStopped = PerformCanisterLeakCheck();
                    break;

                case "RESTRICTOR":
                    _IsStopped = PerformRestrictorLeakCheck();
                    break;

                default:
                    _IsStopped = false;
                    break;
            }

            CleanUp();
            return _IsStopped;
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Returns true on every path, including when the channel is not communicating, in which
        /// case no item is queued at all.
        /// </summary>
        private bool PerformCanisterLeakCheck()
        {
            try
            {
                SetStatus("Starting Canister Leak Check");
                if (!Core.IsCommunicating)
                {
                    SetStatus(Belrador.Common.Globalization.Dictionaries.ErrorDictionary.NotCommunicating);
                    return true;
                }

                // Queues the selected items on this channel that have not run yet, and disables
                // them so they cannot be edited while the loop runs.
                ConvertSelectedBlankItemsToQueued();

                // Each pass handles one item. IsStopped is tested only before each item here;
                // within an item, cancellation travels through the parameters' IsCancelled flag.
                while (LeakCheckViewModel.ItemsToComplete(Core.Channel) > 0 && IsStopped == false)
                {
                    DoNextLeakCheckItem();
                }
            }
            catch (Exception _Exception)
            {
                SetStatus(_Exception.Message);
            }

            CleanUp();
            return true;
        }

        /// <summary>
        /// Shows the optional walkthrough, then runs the restrictor leak check with the same
        /// parameters object. Returns true on every path, and exceptions are also written to the
        /// debug log.
        /// </summary>
        private bool PerformRestrictorLeakCheck()
        {
            try
            {
                SetStatus("Starting Restrictor Leak Check");
                if (!Core.IsCommunicating)
                {
                    SetStatus(Belrador.Common.Globalization.Dictionaries.ErrorDictionary.NotCommunicating);
                    return true;
                }

                var _Parameters = BuildParameters();
                // Searches the whole collection rather than the selection, so the restrictor check
                // does not depend on which items are selected. A channel with no position-one item
                // gets the E1900Incompatible error and runs nothing.
                _Parameters.LeakCheckItem = LeakCheckViewModel.Collection.FirstOrDefault(q => q.Channel == Channel && q.Position == Infrastructure.Enums.ChannelPosition.One); //always use position one for decay check 

                if (_Parameters.LeakCheckItem == null)
                {
                    _Parameters.IsCancelled = true;
                    SetStatus(Belrador.Common.Globalization.Dictionaries.ErrorDictionary.GetErrorMessage(Belrador.Common.Globalization.Dictionaries.ErrorDictionary.E1900Incompatible));
                    return _Parameters.IsCancelled;
                }

                RunSubProcess(new SubProcesses.RunRestrictorCheckWalkthrough(Core), _Parameters);
                RunSubProcess(new SubProcesses.RunRestrictorLeakCheck(Core), _Parameters);
            }
            catch (Exception _Exception)
            {
                Belrador.Logging.DebugLog.WriteToLog(Infrastructure.Directories.Paths.Current.Logs, _Exception);
                SetStatus(_Exception.Message);
            }

            CleanUp();
            return true;
        }

        /// <summary>
        /// An item has not run yet as created (Waiting, Untested), reset (Undetermined), pending a
        /// retry after an abort (Pending) or put back by CleanUp (Blank).
        /// </summary>
        private void ConvertSelectedBlankItemsToQueued()
        {
            var notRunYet = new[]
            {
                Belrador.Common.Modules.Sequence.Enums.SequenceStatus.Blank,
                Belrador.Common.Modules.Sequence.Enums.SequenceStatus.Waiting,
                Belrador.Common.Modules.Sequence.Enums.SequenceStatus.Untested,
                Belrador.Common.Modules.Sequence.Enums.SequenceStatus.Undetermined,
                Belrador.Common.Modules.Sequence.Enums.SequenceStatus.Pending
            };

            // Only selected items on this channel change: each becomes Queue and disabled. CleanUp
            // later reverses this for any item the loop did not reach.
            LeakCheckViewModel.SelectedItems
                              .Where(a => notRunYet.Contains(a.Status) && a.Channel == Core.Channel)
                              .ToList()
                              .ForEach(item =>
                              {
                                  item.Status = Belrador.Common.Modules.Sequence.Enums.SequenceStatus.Queue;
                                  item.IsEnabled = false;
                              });
        }

        /// <summary>
        /// Builds fresh parameters, takes the first queued item of this channel and runs it. With
        /// no such item it only reports the error and returns, leaving the view model unchanged.
        /// </summary>
        private void DoNextLeakCheckItem()
        {
            var _Parameters = BuildParameters();
            _Parameters.LeakCheckItem = LeakCheckViewModel.GetFirstQueuedLeakCheckItem(Channel);

            if (_Parameters.LeakCheckItem == null)
            {
                _Parameters.IsCancelled = true;
                SetStatus(Belrador.Common.Globalization.Dictionaries.ErrorDictionary.GetErrorMessage(Belrador.Common.Globalization.Dictionaries.ErrorDictionary.E1900Incompatible));
                return;
            }

            // Preparation runs once per item, not per attempt: it marks the item InProcess and,
            // with the guide on, asks the user to connect the canister.
            RunSubProcess(new SubProcesses.PrepareLeakCheckSubProcess(Core), _Parameters);

            // The same parameters object is reused across attempts, so the IsLeakCheckRetry value
            // written by one attempt decides whether another follows. A pass clears that flag and
            // ends the loop, and so does a cancel.
            do
            {
                RunSubProcess(new SubProcesses.PerformLeakCheckSubProcess(Core), _Parameters);
            }
            while (_Parameters.RetryFailedLeakChecks && _Parameters.IsLeakCheckRetry && !_Parameters.IsCancelled);

            // With retries off, a failed check is not cancelled, so it still ends as Completed,
            // with Result "Fail" kept on the item.
            if (_Parameters.IsCancelled)
            {
                SetLeakCheckItemAborted(_Parameters);
                return;
            }
            SetLeakCheckItemCompleted(_Parameters.LeakCheckItem);
        }

        /// <summary>
        /// Other property changes are ignored; only IsSelected affects whether the start command
        /// can run.
        /// </summary>
        private void LeakCheckViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsSelected"))
            {
                StartCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// A failed check has already put its reason in Detail, so only an abort without a failure
        /// writes "Aborted". Pending is one of the not-run-yet statuses, so a still-selected item
        /// is queued again by the next canister run.
        /// </summary>
        private void SetLeakCheckItemAborted(LeakCheckParameters parameters)
        {
            // Set the detail if leak check was not failed
            if (!parameters.IsFailedLeakCheck)
            {
                parameters.LeakCheckItem.Detail = "Aborted";
            }

            parameters.LeakCheckItem.Status = Belrador.Common.Modules.Sequence.Enums.SequenceStatus.Pending; //Set to pending so we can retry items easier
        }

        private void SetLeakCheckItemCompleted(Models.LeakCheckItem item)
        {
            // Completed items stay disabled; CleanUp re-enables only Queue items, so these remain
            // locked after the run.
            item.IsEnabled = false;
            item.Status = Belrador.Common.Modules.Sequence.Enums.SequenceStatus.Completed;
        }

        #endregion Private Methods /
    }
}
