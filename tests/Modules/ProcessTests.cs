/*
 * Runs a counting step type through a process and through ProcessCommands to check threading,
 * skip, continue, stop, time-out and error handling. CountProcess takes the step array as its
 * start argument and calls PerformWork on each step in turn on a worker thread. It keeps each
 * result and the current step, so the test can wait on them with WaitFor and then send commands.
 * NewProcess builds a CountProcess without running its constructor, and the name and group it
 * supplies become the filter and group on the messages the test collects.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.Publishers;
using Belrador.Common.Modules.ApplicationStatus.ViewModels;
using Belrador.Common.Modules.Process;
using Belrador.Common.Modules.Process.Commands;
using Belrador.Common.Modules.StepStatus.Enums;
using Belrador.Common.Modules.StepStatus.Events;
using Belrador.Common.Modules.Timers;
using Belrador.Tests.Station;
using Prism.Events;
using Xunit;

namespace Belrador.Tests.Modules
{
    // A step as Norlanex writes them: Tick works and ends the step with StopTimer, an error is kept
    // (StepBase.HandleError). With ticks below 1 it waits for skip, continue, stop or time-out.
    internal sealed class CountStep : TimerBase
    {
        private readonly int _Ticks;
        private int _Count;

        public CountStep(IProcessStatusPublisher publisher, string id, int ticks, bool canContinue = false) : base(publisher, 10)
        {
            UniqueId = id;
            _Ticks = ticks;
            CanContinue = canContinue;
        }

        public Action OnTick { get; set; }
        public bool WasSkipped { get; private set; }
        public bool WasFinished { get; private set; }

        protected override bool Start()
        {
            SetStepState(StepStatusTypes.Running);
            // Only a continuable step enables continue, which is what makes ContinueCommand
            // executable while S3 runs.
            if (CanContinue) { SetIsContinueEnabled(true); }
            return true;
        }

        protected override void Tick()
        {
            OnTick?.Invoke();
            // _Count is pre-incremented, so the first status reads "tick 1". A step with _Ticks 3
            // calls StopTimer on its third tick, which leaves "S1 tick 3" as S1's last status.
            SetStatus($"{UniqueId} tick {++_Count}");
            // Publishing Elapsed on each tick is what leaves the publisher's Elapsed above zero by
            // the end of the first test.
            SetElapsed(Elapsed);
            if (_Count == _Ticks) { StopTimer(); }
        }

        /// <summary>
        /// Records the skip and returns true. The first test expects a true result for skipped S2.
        /// </summary>
        protected override bool Skip() => WasSkipped = true;
        /// <summary>
        /// The failure test checks that this hook is not reached after a time-out or an exception.
        /// </summary>
        protected override bool Finish() => WasFinished = true;

        protected override void OnErrorThrown(Exception ex)
        {
            // The message goes to the publisher's Error, where the failure test reads "valve
            // stuck".
            SetError(ex.Message);
            IsErrored = true;
        }
    }

    // A process as Norlanex writes them: PerformProcess runs its steps (here the start's parameter)
    // through PerformWork.
    internal sealed class CountProcess : ProcessBase
    {
        // Not called: ProcessBase's constructors build WPF view models (see NewProcess).
        private CountProcess() : base(null) { }

        internal CountStep Current { get; private set; }
        internal ConcurrentQueue<bool> Results { get; private set; }
        internal int ThreadId { get; private set; }

        protected override bool PerformProcess(object arg)
        {
            ThreadId = Thread.CurrentThread.ManagedThreadId;
            // A new queue is made for each run, so after a second start Results holds only that
            // run's outcomes.
            Results = new ConcurrentQueue<bool>();
            // Current is set before PerformWork blocks, so the test can see which step is running.
            foreach (var step in (CountStep[])arg) { Current = step; Results.Enqueue(PerformWork(step)); }
            return true;
        }
    }

    public class ProcessTests
    {
        internal static void WaitFor(Func<bool> condition)
        {
            // Waits at most five seconds, so a stuck process fails the assertion instead of
            // hanging the test run.
            Assert.True(SpinWait.SpinUntil(condition, 5000), "timed out waiting");
        }

        [Fact]
        public void ProcessRunsItsStepsOffTheCallerAndObeysSkipContinueAndStop()
        {
            var eventAggregator = new EventAggregator();
            var statuses = new ConcurrentQueue<StatusChangedEventArgs>();
            var stepStates = new ConcurrentQueue<StepChangedEventArgs>();
            eventAggregator.GetEvent<StatusChangedEvent>().Subscribe(statuses.Enqueue);
            eventAggregator.GetEvent<StepChangedEvent>().Subscribe(stepStates.Enqueue);
            var process = NewProcess(eventAggregator);
            var publisher = R.Get<ProcessStatusPublisher>(process, "ProcessStatusPublisher");
            // S1 ends itself after three ticks. S2, S3 and S4 wait in turn for skip, continue and
            // stop, and only S3 can continue. S5 shows that nothing runs after a stop.
            var steps = new[] { new CountStep(publisher, "S1", 3), new CountStep(publisher, "S2", 0), new CountStep(publisher, "S3", 0, canContinue: true), new CountStep(publisher, "S4", 0), new CountStep(publisher, "S5", 1) };
            var completed = new ManualResetEventSlim();
            process.Completed += (s, e) => completed.Set();

            // Continue stays off until a running step enables it. Start goes off once a run
            // begins.
            Assert.False(process.ContinueCommand.CanExecute(null));
            process.StartCommand.Execute(steps);
            Assert.False(process.StartCommand.CanExecute(null));

            // ProcessBase passes skip, continue (once the step's message enables it) and stop to
            // the running step; after the stopped step PerformWork runs no more.
            WaitFor(() => process.Current == steps[1]);
            process.SkipCommand.Execute(null);
            WaitFor(() => process.Current == steps[2] && process.ContinueCommand.CanExecute(null));
            process.ContinueCommand.Execute(null);
            WaitFor(() => process.Current == steps[3]);
            process.StopCommand.Execute(null);

            Assert.True(completed.Wait(5000));
            // S1 (finished), S2 (skipped) and S3 (continued) give true. Stopped S4 gives false,
            // and S5 gives false without ever running, as the Running states listing only S1 to S4
            // confirm.
            Assert.Equal(new[] { true, true, true, false, false }, process.Results);
            Assert.True(steps[1].WasSkipped);
            // The steps ran on a thread other than the test's.
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, process.ThreadId);
            Assert.Contains(statuses, e => e.Value == "S1 tick 3" && e.Filter == "LeakCheck" && e.ProcessGroup == "Norlanex");
            Assert.Equal(new[] { "S1", "S2", "S3", "S4" }, stepStates.Where(e => e.Status == StepStatusTypes.Running && e.Filter == "LeakCheck").Select(e => e.Id));
            Assert.True(publisher.Elapsed > TimeSpan.Zero);
            // After completion, Start is available again and Stop and Continue are not.
            Assert.True(process.StartCommand.CanExecute(null));
            Assert.False(process.StopCommand.CanExecute(null));
            Assert.False(process.ContinueCommand.CanExecute(null));

            // Started again, the new run's steps run: the step stopped last time blocks no more.
            completed.Reset();
            process.StartCommand.Execute(new[] { new CountStep(publisher, "S6", 1) });
            Assert.True(completed.Wait(5000));
            // Only S6's result is present, so neither the earlier results nor the earlier stopped
            // step carry over.
            Assert.Equal(new[] { true }, process.Results);
        }

        [Fact]
        public void TimedOutOrFailingStepEndsFalseWithoutFinishing()
        {
            // One publisher is shared by both steps. Each failure is read back from its Error.
            var publisher = new ProcessStatusPublisher(new EventAggregator(), "Sampling", "Norlanex");

            // 0.001 minutes is 60 ms. With no tick count to end it, the step runs out its time,
            // DoWork returns false and the error text starts with the step id.
            var waiting = new CountStep(publisher, "S4", 0) { TimeOutMinutes = 0.001 };
            Assert.False(waiting.DoWork());
            Assert.True(waiting.IsTimedOut);
            Assert.False(waiting.WasFinished);
            Assert.Equal("S4) Timed Out.", publisher.Error);

            // The exception thrown on the first tick becomes both the step's Exception and the
            // publisher's Error, and DoWork returns false.
            var failing = new CountStep(publisher, "S5", 3) { OnTick = () => throw new InvalidOperationException("valve stuck") };
            Assert.False(failing.DoWork());
            Assert.False(failing.WasFinished);
            Assert.Equal("valve stuck", failing.Exception.Message);
            Assert.Equal("valve stuck", publisher.Error);
        }

        [Fact]
        public void SecondStartWhileRunningIsIgnoredAndAThrowingProcessStillCompletes()
        {
            var gate = new ManualResetEventSlim();
            var runs = 0;
            // The work blocks on the gate for up to five seconds and then throws, so both starts
            // happen while the first run is still busy.
            var commands = new ProcessCommands(arg =>
            {
                Interlocked.Increment(ref runs);
                gate.Wait(5000);
                throw new InvalidOperationException("no board");
            });
            var completed = new ManualResetEventSlim();
            commands.Completed += (s, e) => completed.Set();

            commands.StartCommand.Execute(null);
            // This second start is ignored while the first run is busy, which the run count of 1
            // confirms.
            commands.StartCommand.Execute(null);
            Assert.True(commands.StopCommand.CanExecute(null));
            gate.Set();

            // Work that throws still raises Completed and re-enables Start.
            Assert.True(completed.Wait(5000));
            Assert.Equal(1, runs);
            Assert.True(commands.StartCommand.CanExecute(null));
        }

        /// <summary>
        /// ProcessBase's constructor but its group-busy view model: its own InitializePublishers and
        /// InitializeProcessCommands, and its continue-enabled view model (allocated bare, as it asks
        /// WPF for design mode, so listening unfiltered).
        /// </summary>
        private static CountProcess NewProcess(EventAggregator eventAggregator)
        {
            // GetUninitializedObject runs no constructor, so every field starts at its default and
            // the lines below are all that prepares the process.
            var process = (CountProcess)FormatterServices.GetUninitializedObject(typeof(CountProcess));
            R.Set(process, "EventAggregator", eventAggregator);
            R.Set(process, "Name", "LeakCheck");
            R.Set(process, "ProcessGroup", "Norlanex");
            // "LeakCheck" and the group given here are the filter and process group the first test
            // expects on its status and step messages.
            R.Set(process, "ProcessStatusPublisher", new ProcessStatusPublisher(eventAggregator, "LeakCheck", "Norlanex"));
            R.Call(process, "InitializePublishers");
            R.Call(process, "InitializeProcessCommands");
            var isContinueEnabled = FormatterServices.GetUninitializedObject(typeof(IsContinueEnabledViewModel));
            R.Set(isContinueEnabled, "EventAggregator", eventAggregator);
            // BackgroundThread is the Prism option that delivers events on a pool thread, so no UI
            // dispatcher is needed.
            R.Call(isContinueEnabled, "SubscribeToEventAggregator", ThreadOption.BackgroundThread);
            R.Set(process, "_IsContinueEnabledViewModel", isContinueEnabled);
            R.Call(process, "SubscribeToIsContinueEnabledPropertyChanged");
            return process;
        }
    }
}
