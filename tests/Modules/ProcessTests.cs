using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.Publishers;
using Belrador.Common.Modules.Process;
using Belrador.Common.Modules.Process.Commands;
using Belrador.Common.Modules.StepStatus.Enums;
using Belrador.Common.Modules.StepStatus.Events;
using Belrador.Common.Modules.Timers;
using Prism.Events;
using Xunit;

namespace Belrador.Tests.Modules
{
    // A step as 007 writes them: Tick works and ends the step with StopTimer, an error is kept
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
            if (CanContinue) { SetIsContinueEnabled(true); }
            return true;
        }

        protected override void Tick()
        {
            OnTick?.Invoke();
            SetStatus($"{UniqueId} tick {++_Count}");
            SetElapsed(Elapsed);
            if (_Count == _Ticks) { StopTimer(); }
        }

        protected override bool Skip() => WasSkipped = true;
        protected override bool Finish() => WasFinished = true;

        protected override void OnErrorThrown(Exception ex)
        {
            SetError(ex.Message);
            IsErrored = true;
        }
    }

    public class ProcessTests
    {
        internal static void WaitFor(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, 5000), "timed out waiting");
        }

        [Fact]
        public void ProcessRunsItsStepsOffTheCallerAndObeysSkipContinueAndStop()
        {
            var eventAggregator = new EventAggregator();
            var publisher = new ProcessStatusPublisher(eventAggregator, "LeakCheck", "Norlanex");
            var statuses = new ConcurrentQueue<StatusChangedEventArgs>();
            var stepStates = new ConcurrentQueue<StepChangedEventArgs>();
            eventAggregator.GetEvent<StatusChangedEvent>().Subscribe(statuses.Enqueue);
            eventAggregator.GetEvent<StepChangedEvent>().Subscribe(stepStates.Enqueue);

            var steps = new[] { new CountStep(publisher, "S1", 3), new CountStep(publisher, "S2", 0), new CountStep(publisher, "S3", 0, canContinue: true), new CountStep(publisher, "S4", 0) };
            var results = new ConcurrentQueue<bool>();
            CountStep current = null;
            var processThread = 0;
            var commands = new ProcessCommands(arg =>
            {
                processThread = Thread.CurrentThread.ManagedThreadId;
                foreach (var step in steps)
                {
                    current = step;
                    results.Enqueue(step.DoWork());
                }
                return true;
            });

            // As ProcessBase joins its commands to the running step (SkipStep, ContinueStep, StopStep,
            // Continue enabled by the step's message); ProcessBase itself builds WPF view models.
            commands.SkipCommandExecuting += (s, e) => current.IsSkipped = true;
            commands.ContinueCommandExecuted += (s, e) => current.IsContinued = true;
            commands.StopCommandExecuting += (s, e) => current.IsStopped = true;
            eventAggregator.GetEvent<IsContinueEnabledEvent>().Subscribe(e => { if (e.Value) { commands.EnableContinue(); } else { commands.DisableContinue(); } });
            var completed = new ManualResetEventSlim();
            commands.Completed += (s, e) => completed.Set();

            Assert.False(commands.ContinueCommand.CanExecute(null));
            commands.StartCommand.Execute(null);
            Assert.False(commands.StartCommand.CanExecute(null));

            WaitFor(() => current == steps[1]);
            commands.SkipCommand.Execute(null);
            WaitFor(() => current == steps[2] && commands.ContinueCommand.CanExecute(null));
            commands.ContinueCommand.Execute(null);
            WaitFor(() => current == steps[3]);
            commands.StopCommand.Execute(null);

            Assert.True(completed.Wait(5000));
            Assert.Equal(new[] { true, true, true, false }, results);
            Assert.True(steps[1].WasSkipped);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, processThread);
            Assert.Contains(statuses, e => e.Value == "S1 tick 3" && e.Filter == "LeakCheck" && e.ProcessGroup == "Norlanex");
            Assert.Equal(new[] { "S1", "S2", "S3", "S4" }, stepStates.Where(e => e.Status == StepStatusTypes.Running && e.Filter == "LeakCheck").Select(e => e.Id));
            Assert.True(publisher.Elapsed > TimeSpan.Zero);
            Assert.True(commands.StartCommand.CanExecute(null));
            Assert.False(commands.StopCommand.CanExecute(null));
            Assert.False(commands.ContinueCommand.CanExecute(null));
        }

        [Fact]
        public void TimedOutOrFailingStepEndsFalseWithoutFinishing()
        {
            var publisher = new ProcessStatusPublisher(new EventAggregator(), "Sampling", "Norlanex");

            var waiting = new CountStep(publisher, "S4", 0) { TimeOutMinutes = 0.001 };
            Assert.False(waiting.DoWork());
            Assert.True(waiting.IsTimedOut);
            Assert.False(waiting.WasFinished);
            Assert.Equal("S4) Timed Out.", publisher.Error);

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
            var commands = new ProcessCommands(arg =>
            {
                Interlocked.Increment(ref runs);
                gate.Wait(5000);
                throw new InvalidOperationException("no board");
            });
            var completed = new ManualResetEventSlim();
            commands.Completed += (s, e) => completed.Set();

            commands.StartCommand.Execute(null);
            commands.StartCommand.Execute(null);
            Assert.True(commands.StopCommand.CanExecute(null));
            gate.Set();

            Assert.True(completed.Wait(5000));
            Assert.Equal(1, runs);
            Assert.True(commands.StartCommand.CanExecute(null));
        }
    }
}
