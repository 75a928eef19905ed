/*
 * Builds a Station whose channel 1 has eight positions and takes its CH1 rotary valve. The valve
 * page's view model is allocated without a constructor, and only the private members each move
 * path reads are set. The first test publishes a data-logger request for port 12 and runs the
 * data-logger move on a background thread. It then checks the error text, that the request was
 * answered and that the view model's running flag is cleared. The second test drives Move, a
 * second Move and Abort from a thread acting as the UI. It counts the valve's IsMoving changes to
 * see the move start and then stop.
 */
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Belrador.IMS.RotaryValvePositions;
using Belrador.IMS.Valves.Interfaces;
using Belrador.MVVM.Commands;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.ViewModels;
using Norlanex.Modules.Diagnostics.ViewModels;
using Prism.Events;
using Xunit;
using ZenoLogger.Diagnostics;
using ZenoLogger.Enums;
using ZenoLogger.Events;
using ZenoLogger.Utils;

namespace Belrador.Tests.Station
{
    /// <summary>
    /// The ROTARY VALVE diagnostics page's view model asks WPF for design mode when built, so it is
    /// allocated without its constructor and given the parts its move reads.
    /// </summary>
    public class DiagnosticsTests
    {
        [Fact]
        public void DataLoggerMoveToAPositionTheValveLacksIsRecordedAnsweredAndLeavesTheValveFree()
        {
            // Eight positions make port 12 one the valve does not have, even though it passes the
            // 0-16 range check.
            var station = new Station(Station.NewFolder(), config => config.CH1.NumberOfPositions = NumberOfPositions.Eight);
            var valve = R.Get<IRotaryValveController>(station.Instrument1900, "CH1RotaryValve");
            var viewModel = FormatterServices.GetUninitializedObject(typeof(RotaryValveControlViewModel));
            var diagnostics = new RemoteSerialCommandDiagnosticsData();
            var events = new EventAggregator();
            var request = new DataLoggerMoveToPositionHelper(events, "1");
            R.Set(viewModel, "EventAggregator", events);
            R.Set(viewModel, "RotaryValve", valve);
            R.Set(viewModel, "_RotaryPositions", (RotaryValvePositionCollectionBase)R.Get(valve, "RotaryPositions"));
            R.Set(viewModel, "CHIsBusyViewModel", FormatterServices.GetUninitializedObject(typeof(CHIsBusyViewModel)));
            R.Set(viewModel, "_DiagnosticsData", diagnostics);
            R.Set(viewModel, "_DataLoggerMoveToPositionHelper", request);
            // The filter "1" matches the channel the helper was built with and the channel the
            // request names.
            R.Set(viewModel, "_Filter", "1");
            // The lock object is set here because the skipped constructor leaves it null.
            R.Set(viewModel, "_RunLock", new object());
            // Commands with empty handlers fill the command fields, so they are not null when the
            // move path reaches them.
            R.Set(viewModel, "MoveToPositionCommand", new BelradorCommand(_ => { }));
            R.Set(viewModel, "GoToAllPositionsCommand", new BelradorCommand(_ => { }));

            // The data logger's ".403 1 12 !" asks channel 1 for port 12, which passes the helper's 0-16 check.
            events.GetEvent<DataLoggerCommandReceivedEvent>().Publish(new DataLoggerCommandReceivedEventArgs(ZenoLoggerCommand.MoveToPosition, new[] { "1", "12" }));
            // On a thread of its own, so a move that never ends is left behind and the pool is not waited on.
            var move = new Thread(() => R.Call(viewModel, "TryDataLoggerMoveToPosition")) { IsBackground = true };
            move.Start();

            // Ten seconds bounds the move. A false Join means the move is still running.
            Assert.True(move.Join(10000), "the move to a missing position never ended");
            Assert.Equal("Port position 12 is invalid for channel 1", diagnostics.ErrorMessage);
            Assert.False(request.IsMoveToPostionRequested, "the request was not answered");
            Assert.False(R.Get<bool>(viewModel, "_IsRunning"), "the valve was left claimed");
        }

        [Fact]
        public void ASecondMoveWhileOneRunsStartsNothingAndOneAbortEndsTheMove()
        {
            var station = new Station(Station.NewFolder(), config => config.CH1.NumberOfPositions = NumberOfPositions.Eight);
            var valve = R.Get<IRotaryValveController>(station.Instrument1900, "CH1RotaryValve");
            var viewModel = FormatterServices.GetUninitializedObject(typeof(RotaryValveControlViewModel));
            R.Set(viewModel, "RotaryValve", valve);
            R.Set(viewModel, "CHIsBusyViewModel", FormatterServices.GetUninitializedObject(typeof(CHIsBusyViewModel)));
            R.Set(viewModel, "_RunLock", new object());
            R.Set(viewModel, "MoveToPositionCommand", new BelradorCommand(_ => { }));
            R.Set(viewModel, "GoToAllPositionsCommand", new BelradorCommand(_ => { }));
            // A position the valve can't reach without its board: every attempt raises IsMoving.
            R.Set(viewModel, "PositionToSet", valve.RotaryPositions.Positions.Last());
            var attempts = 0;
            ((INotifyPropertyChanged)valve).PropertyChanged += (s, e) => { if (e.PropertyName == "IsMoving") Interlocked.Increment(ref attempts); };

            // The UI thread clicks Move, clicks it again while the move retries, then Abort.
            var running = false;
            var ui = new Thread(() =>
            {
                R.Call(viewModel, "MoveToPositionCommandExecute", new object[] { null });
                // Waits up to 5 s for the first IsMoving change. running records whether the move
                // began.
                running = SpinWait.SpinUntil(() => attempts > 0, 5000);
                // This second click lands while the first move is still retrying.
                R.Call(viewModel, "MoveToPositionCommandExecute", new object[] { null });
                // The 300 ms pause gives the second click time to act before Abort, if it starts
                // anything.
                Thread.Sleep(300);
                R.Call(viewModel, "AbortExecute", new object[] { null });
            }) { IsBackground = true };
            ui.Start();

            Assert.True(ui.Join(10000), "the move held the UI thread");
            Assert.True(running, "the move did not start");
            // Allows up to 5 s for the running flag to drop after Abort.
            Assert.True(SpinWait.SpinUntil(() => !R.Get<bool>(viewModel, "_IsRunning"), 5000), "Abort did not end the move");
            // The count is snapshotted once the move has ended. It must be unchanged 1.5 s later,
            // showing that no attempt from either click keeps running after the single Abort.
            var seen = attempts;
            Thread.Sleep(1500);
            Assert.Equal(seen, attempts);
        }
    }
}
