/*
 * Checks three parts of the MVVM base. A diagnostics model handed to a publisher on a Prism
 * EventAggregator is mirrored, property by property, by a subscriber built on the same aggregator.
 * BelradorCommand.CanExecute is false while the command is disabled or while its predicate returns
 * false. CanExecuteChanged raised on another thread is posted to the SynchronizationContext that
 * was current when the command was built. The last test swaps in a queueing context and restores
 * the previous one in finally, so later tests on the thread keep theirs.
 */
using System.Collections.Generic;
using System.Threading;
using Belrador.MVVM.Commands;
using Prism.Events;
using Xunit;
using ZenoLogger.Diagnostics;
using ZenoLogger.Enums;

namespace Belrador.Tests.Base
{
    public class EventBusAndCommandTests
    {
        [Fact]
        public void PublishedModelChangeReachesTheSubscribersModel()
        {
            var eventAggregator = new EventAggregator();
            var published = new RemoteSerialCommandDiagnosticsData();
            var publisher = new RemoteSerialCommandDiagnosticsPublisher(eventAggregator);
            publisher.StartPublishing(published);
            var subscriber = new RemoteSerialCommandDiagnosticsSubscriber(eventAggregator);
            string raised = null;
            // raised keeps only the last property name reported, so the final assertion checks the
            // event for the last change, Command.
            subscriber.PropertyChanged += (s, e) => raised = e.PropertyName;

            published.ErrorMessage = "Checksums do not match";
            published.Command = ZenoLoggerCommand.StopSample;

            Assert.Equal("Checksums do not match", subscriber.ErrorMessage);
            Assert.Equal(ZenoLoggerCommand.StopSample, subscriber.Command);
            Assert.Equal(nameof(subscriber.Command), raised);
        }

        [Fact]
        public void CommandFollowsEnableDisableAndItsPredicate()
        {
            object executedWith = null;
            var allowed = true;
            var command = new BelradorCommand(o => executedWith = o, o => allowed);
            var changes = 0;
            command.CanExecuteChanged += (s, e) => changes++;

            Assert.True(command.CanExecute(null));
            command.Disable();
            Assert.False(command.CanExecute(null));
            command.Enable();
            allowed = false;
            Assert.False(command.CanExecute(null));
            // Two: Disable and Enable each raise CanExecuteChanged, while flipping allowed raises
            // nothing, because the predicate is only read inside CanExecute.
            Assert.Equal(2, changes);

            command.Execute("go");
            Assert.Equal("go", executedWith);
            // The action has already run by the time Execute returns, and IsBusy is false again at
            // that point.
            Assert.False(command.IsBusy);
        }

        [Fact]
        public void CanExecuteChangedRaisedFromAnotherThreadReachesTheCreatingContext()
        {
            var previous = SynchronizationContext.Current;
            var uiContext = new QueueingContext();
            SynchronizationContext.SetSynchronizationContext(uiContext);
            try
            {
                var command = new BelradorCommand(o => { });
                Thread raisedOn = null;
                command.CanExecuteChanged += (s, e) => raisedOn = Thread.CurrentThread;

                var other = new Thread(() => command.RaiseCanExecuteChanged());
                other.Start();
                other.Join();
                // Still null after Join: the raise on the other thread went through Post into the
                // queue and did not call the handler itself.
                Assert.Null(raisedOn);

                // Draining the queue on the test thread runs the handler there, on the thread this
                // context stands for.
                uiContext.RunPosted();
                Assert.Same(Thread.CurrentThread, raisedOn);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Overrides only Post, so posted callbacks wait in the queue until RunPosted; Send keeps
        /// the base behaviour of running inline.
        /// </summary>
        private sealed class QueueingContext : SynchronizationContext
        {
            private readonly Queue<KeyValuePair<SendOrPostCallback, object>> _Posted = new Queue<KeyValuePair<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) => _Posted.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));

            public void RunPosted()
            {
                // Count is read again on each pass, so callbacks posted while draining also run.
                while (_Posted.Count > 0)
                {
                    var posted = _Posted.Dequeue();
                    posted.Key(posted.Value);
                }
            }
        }
    }
}
