/*
 * Checks the messages the status publishers send and the states of the hide monitors. The first
 * test records every process message as one string, in order, to show that each carries its
 * publisher's process name as filter and its group. The second checks the starting state of each
 * match behavior and how an aggregate combines monitors under two modes. It also checks what a
 * filtered publisher sends.
 */
using System.Collections.Generic;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.Publishers;
using Belrador.Common.Modules.HideBehavior;
using Belrador.Common.Modules.HideBehavior.Filtered;
using Belrador.Common.Modules.StepStatus.Enums;
using Belrador.Common.Modules.StepStatus.Events;
using Prism.Events;
using Xunit;

namespace Belrador.Tests.Modules
{
    public class StatusAndHideBehaviorTests
    {
        // The filtered view models and the hide-behaviour subscribers ask WPF for design mode when
        // built: these tests stop at the messages they filter on and the monitors they feed.
        [Fact]
        public void EveryProcessMessageCarriesItsProcessNameAndGroup()
        {
            var eventAggregator = new EventAggregator();
            var seen = new List<string>();
            // Each subscriber flattens a message to its kind, filter/group and value, so one
            // assertion compares both order and content.
            eventAggregator.GetEvent<StatusChangedEvent>().Subscribe(e => seen.Add($"status {e.Filter}/{e.ProcessGroup} {e.Value}"));
            eventAggregator.GetEvent<ErrorChangedEvent>().Subscribe(e => seen.Add($"error {e.Filter}/{e.ProcessGroup} {e.Value}"));
            eventAggregator.GetEvent<ElapsedChangedEvent>().Subscribe(e => seen.Add($"elapsed {e.Filter}/{e.ProcessGroup} {e.Value.TotalSeconds}"));
            eventAggregator.GetEvent<IsContinueEnabledEvent>().Subscribe(e => seen.Add($"continue {e.Filter}/{e.ProcessGroup} {e.Value}"));
            eventAggregator.GetEvent<IsBusyChangedEvent>().Subscribe(e => seen.Add($"busy {e.Filter}/{e.ProcessGroup} {e.Value}"));
            eventAggregator.GetEvent<StepChangedEvent>().Subscribe(e => seen.Add($"step {e.Filter}/{e.ProcessGroup} {e.Id} {e.Status}"));

            var channel1 = new ProcessStatusPublisher(eventAggregator, "Sampling", "CH1");
            var channel2 = new ProcessStatusPublisher(eventAggregator, "Sampling", "CH2");

            Assert.True(channel1.SetStatus("Flushing"));
            // Setting the same status again returns false, yet a second identical status message
            // is still published, as the expected list shows.
            Assert.False(channel1.SetStatus("Flushing"));
            channel2.SetError("Leak");
            channel2.SetStepState("S3", StepStatusTypes.Visible);
            // A separate busy publisher built with the same name and group tags its message the
            // same way.
            new IsBusyPublisher(eventAggregator, "Sampling", "CH1").SetValue(true);
            // ClearAll sends a blank status and error, zero elapsed and continue false for CH1
            // only. It leaves Status null and CH2's error in place.
            channel1.ClearAll();

            Assert.Equal(new[]
            {
                "status Sampling/CH1 Flushing",
                "status Sampling/CH1 Flushing",
                "error Sampling/CH2 Leak",
                "step Sampling/CH2 S3 Visible",
                "busy Sampling/CH1 True",
                "status Sampling/CH1 ",
                "error Sampling/CH1 ",
                "elapsed Sampling/CH1 0",
                "continue Sampling/CH1 False"
            }, seen);
            Assert.Null(channel1.Status);
            Assert.Equal("Leak", channel2.Error);
        }

        [Fact]
        public void MatchBehaviorSetsTheStartingStateAndTheAggregateCombinesMonitors()
        {
            // IdMatches and ShowOnIdMatch show only on a published match, so they start hidden;
            // IdDoesNotMatch hides only on a match, so it starts shown.
            var showOnMatch = IHideBehaviorMonitorFactory.CreateSingleValueMonitor("CS1200", IdMatchBehavior.IdMatches, "InstrumentType");
            var showOnMethod = IHideBehaviorMonitorFactory.CreateSingleValueMonitor(".lcm", IdMatchBehavior.ShowOnIdMatch, "CurrentMethod", "Leak");
            // The multi-value monitor takes the whole set of ids it matches.
            var hideOnMatch = IHideBehaviorMonitorFactory.CreateMultiValueMonitor(new[] { 1, 2 }, IdMatchBehavior.IdDoesNotMatch, "ChannelCount");
            Assert.True(showOnMatch.IsHidden);
            Assert.True(showOnMethod.IsHidden);
            Assert.False(hideOnMatch.IsHidden);

            var aggregate = IAggregateHideBehaviorMonitorFactory.Create("Diagnostics", AggregateHideBehavior.IfAnyTrueHide);
            var changes = new List<bool>();
            aggregate.IsHiddenChanged += (s, hidden) => changes.Add(hidden);
            // Under IfAnyTrueHide the aggregate hides when some monitor is hidden. Adding the
            // shown hideOnMatch keeps it shown, and adding the hidden showOnMatch hides it.
            aggregate.AddHideBehaviorMonitor(hideOnMatch);
            Assert.False(aggregate.IsHidden);
            aggregate.AddHideBehaviorMonitor(showOnMatch);
            Assert.True(aggregate.IsHidden);
            // Under ShowIfAny it is shown because hideOnMatch is shown, and adding the hidden
            // showOnMethod does not change that.
            aggregate.SetAggregateHideBehavior(AggregateHideBehavior.ShowIfAny);
            Assert.False(aggregate.IsHidden);
            aggregate.AddHideBehaviorMonitor(showOnMethod);
            Assert.False(aggregate.IsHidden);
            // Here IsHiddenChanged fires only when IsHidden actually changes: once to hidden, once
            // back to shown.
            Assert.Equal(new[] { true, false }, changes);

            // What the filtered subscribers match on: the id name as property name and the filter.
            var eventAggregator = new EventAggregator();
            HideBehaviorFilteredEventArgs<string, string> published = null;
            eventAggregator.GetEvent<HideBehaviorFilteredEvent<string, string>>().Subscribe(e => published = e);
            // Uses the same property name and filter as the showOnMethod monitor above.
            new HideBehaviorFilteredPublisher<string, string>(eventAggregator, "CurrentMethod", "Leak").SetValue(".lcm");
            Assert.Equal("CurrentMethod", published.PropertyName);
            Assert.Equal("Leak", published.Filter);
            Assert.Equal(".lcm", published.Value);
        }
    }
}
