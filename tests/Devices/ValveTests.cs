/*
 * Tests the IMS command model and the rotary valve controllers built on it. Each test instance
 * gets its own temporary folder: the constructor creates it, Dispose deletes it, and the valve
 * debug logs written there are read back to check them. ProbedValve records each step count its
 * moves compute and returns the base result unchanged. The tests cover IMS command buffers and
 * reply parsing, eight-port retries with their delays and final exception, encoder-voltage lookup
 * of positions, and two Instrument1916 channels sharing one Bench and event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Belrador.IMS.Controllers;
using Belrador.IMS.Enums;
using Belrador.IMS.Events;
using Belrador.IMS.Models;
using Belrador.IMS.RotaryValvePositions.EightPort;
using Belrador.IMS.RotaryValvePositions.SixteenPort;
using Belrador.IMS.Valves;
using Belrador.IMS.Valves.EightPortValve;
using Belrador.IMS.Valves.Exceptions;
using Dalvenix.Events;
using Dalvenix.Models;
using Prism.Events;
using Xunit;

namespace Belrador.Tests.Devices
{
    /// <summary>An eight-port controller that notes the step counts its moves send as MR.</summary>
    internal sealed class ProbedValve : EightPortValveController
    {
        /// <summary>
        /// Holds one entry per GetStepsToMove call, in call order, so an empty list means no move
        /// was computed.
        /// </summary>
        public readonly List<long> Steps = new List<long>();

        public ProbedValve(EightPortValveParametersModel parameters) : base(parameters) { }

        /// <summary>
        /// Only records the value, so moves behave exactly as the base controller's do.
        /// </summary>
        protected override long GetStepsToMove(double targetVoltage, double currentVoltage)
        {
            var steps = base.GetStepsToMove(targetVoltage, currentVoltage);
            Steps.Add(steps);
            return steps;
        }
    }

    public class ValveTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test writes its logs to a fresh
        /// folder.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ValveTests() => Directory.CreateDirectory(_Folder);

        /// <summary>
        /// Deletes recursively because the folder still holds the debug log files.
        /// </summary>
        public void Dispose() => Directory.Delete(_Folder, true);

        [Fact]
        public void ImsCommandsCarryTheirChecksumAndTheReplyFillsTheModel()
        {
            var model = new IMSModel();
            Assert.Equal(new byte[] { 0x45, 0x58, 0x20, 0x4D, 0x31, 0xC5, 0x0D }, model.ConvertToBuffer(IMSCommands.EX, "M1"));
            Assert.Equal(new byte[] { 0x4D, 0x52, 0x20, 0x37, 0x30, 0x33, 0x30, 0x30, 0xC7, 0x0D }, model.ConvertToBuffer(IMSCommands.MR, "70300"));
            Assert.Equal(new byte[] { 0x52, 0x43, 0x20, 0x32, 0x35, 0xE4, 0x0D }, model.ConvertToBuffer(IMSCommands.RC, "25"));

            string position = null;
            model.PositionChanged += (s, p) => position = p;
            // One reply holds several newline-separated key:value segments ending in ">", and each
            // recognised key lands in its own property.
            model.Process("EX M1\r\nP:1200\r\nMV:1\r\nI1:1\r\nI5:3\r\nRC:25\r\n>");

            Assert.Equal("1200", position);
            Assert.True(model.IsMoving);
            Assert.True(model.I1);
            Assert.Equal("3", model.I5);
            Assert.Equal("25", model.RC);
            Assert.Empty(model.BadMessages);
        }

        [Fact]
        public void ImsReplyNoiseIsStrippedAndUnusableSegmentsAreSetAside()
        {
            var model = new IMSModel();
            Assert.Equal(new byte[] { 0x53, 0xAD, 0x0D }, model.ConvertToBuffer(IMSCommands.S));
            Assert.Equal(new byte[] { 0x05 }, model.ConvertToBuffer(IMSCommands.StopMovement, "1"));

            model.Process("? P : 1 200\u0006\r\nMV:1\n>");
            // P keeps 1200 from the previous reply because "P:-5" is rejected. The assertion lists
            // only "P:-5" and "XX:5" as bad, not "EXM1".
            model.Process("P:-5\r\nMV:0\r\nXX:5\r\nEXM1\r\n>");

            Assert.Equal("1200", model.P);
            Assert.False(model.IsMoving);
            Assert.Equal(new[] { "P:-5", "XX:5" }, model.BadMessages);
        }

        [Fact]
        public void ValveRetriesOneWayAfterEachDelayAndThrowsAfterTheLastAttempt()
        {
            // The folder ends in "/", so the debug log is that folder plus the file name read back
            // below.
            var parameters = (EightPortValveParametersModel)ValveParametersFactory.Create(ValveControllerType.EightPort,
                new IMSController(), 4, 0.05, 703000, 5.0, "CH1 8 Port", _Folder + "/");
            var valve = new ProbedValve(parameters);
            var two = DefaultEightPortPositions.GetPosition(EightPortValvePositions.Two);

            // At 4.03 V the valve already counts as at position Two, so the call succeeds with no
            // step recorded.
            Assert.True(valve.MoveThenPollForSuccess(two, 4.03));
            Assert.Empty(valve.Steps);

            void WaitOutTheDelay()
            {
                // Polls every 10 ms, for at most 1 s, until IsCycling clears, so the next call
                // comes after the retry delay.
                var clock = Stopwatch.StartNew();
                while (valve.IsCycling && clock.ElapsedMilliseconds < 1000) System.Threading.Thread.Sleep(10);
            }

            // below the target the valve goes the long way round (5 - 4 + 1 V), above it straight down
            Assert.False(valve.MoveThenPollForSuccess(two, 1.0));
            // Made straight after the first move, inside its delay, so no step is recorded and the
            // status reports waiting.
            Assert.False(valve.MoveThenPollForSuccess(two, 4.0));
            Assert.StartsWith("Waiting on CH1 8 Port Valve", valve.StatusMessage);
            foreach (var volts in new[] { 4.5, 1.0, 4.5 })
            {
                WaitOutTheDelay();
                Assert.False(valve.MoveThenPollForSuccess(two, volts));
            }
            // Five calls give four entries because the waiting call made no move. From 1.0 V the
            // path is 5 - 4 + 1 = 2 V, which gives 281200 steps; from 4.5 V it is 0.5 V, which
            // gives 70300 steps. Both work out to 140600 steps per volt.
            Assert.Equal(new long[] { 281200, 70300, 281200, 70300 }, valve.Steps);
            // the last move is given its delay before the attempts run out
            Assert.False(valve.MoveThenPollForSuccess(two, 1.0));

            WaitOutTheDelay();
            // No step is recorded here or at the call before it, so the fourth move's delay ends
            // in the exception.
            var error = Assert.Throws<RotaryValveException>(() => valve.MoveThenPollForSuccess(two, 1.0));
            Assert.Equal((4, "2", 4.0), (error.Attempts, error.TargetPosition, error.TargetVoltage));
            // the operator reads why the move failed
            Assert.Equal("Max Attempts Exceeded. RV:1", error.Message);
            var log = File.ReadAllText(Path.Combine(_Folder, "CH1 8 PortRotaryValveDebugLog.txt"));
            Assert.Contains("Attempt 4 - Moving to position Position 2", log);
            Assert.Contains("FAILURE on Attempt 4", log);

            // the failure resets the count: the next call is attempt 1 again
            Assert.False(valve.MoveThenPollForSuccess(two, 1.0));
            // The fifth entry comes from this call: after the throw, the count restarts and a move
            // is made again.
            Assert.Equal(5, valve.Steps.Count);
        }

        [Fact]
        public void PositionIsFoundFromTheEncoderVoltageOnEightAndSixteenPorts()
        {
            // Each collection needs its positions and its unknown position set before any lookup.
            var eight = new EightPortPositionCollection();
            eight.SetPositions(DefaultEightPortPositions.Positions);
            eight.SetUnknownPosition(DefaultEightPortPositions.UnknownPosition);
            var sixteen = new SixteenPortPositionCollection();
            sixteen.SetPositions(DefaultSixteenPortPositions.Positions);
            sixteen.SetUnknownPosition(DefaultSixteenPortPositions.UnknownPosition);

            // Zero's window (4.9375 +- 0.07) wraps past 5 V
            Assert.Equal(EightPortValvePositions.Zero, eight.GetPositionByEncoderVoltage(4.99).Position);
            // A reading just above 0 V still falls in Zero's window, which wraps around the top of
            // the range.
            Assert.Equal(EightPortValvePositions.Zero, eight.GetPositionByEncoderVoltage(0.005).Position);
            Assert.Equal(EightPortValvePositions.OneDotFive, eight.GetPositionByEncoderVoltage(4.3125).Position);
            Assert.Equal(EightPortValvePositions.Eight, eight.GetPositionByEncoderVoltage(0.25).Position);
            // 4.75 V lies outside every window, so the lookup returns the unknown position.
            Assert.Equal(EightPortValvePositions.Unknown, eight.GetPositionByEncoderVoltage(4.75).Position);

            Assert.Equal(SixteenPortValvePositions.One, sixteen.GetPositionByEncoderVoltage(4.84).Position);
            Assert.Equal(SixteenPortValvePositions.Sixteen, sixteen.GetPositionByEncoderVoltage(0.2).Position);
            Assert.Equal(SixteenPortValvePositions.Unknown, sixteen.GetPositionByEncoderVoltage(4.7).Position);
        }

        [Fact]
        public void Instrument1916MovesPublishesItsPositionAndHoldsOffWhileTheOtherChannelMoves()
        {
            // Both channels publish and subscribe through this one aggregator, which lets one
            // channel see the other moving.
            var ea = new EventAggregator();
            var published = new List<RotaryValvePositionChangedEventArgs>();
            ea.GetEvent<RotaryValvePositionChangedEvent>().Subscribe(published.Add);
            using (var board = new Bench(_Folder, ea))
            {
                board.Encoder("Encoder1");
                board.Encoder("Encoder2");
                // Each channel reads its own encoder sensor, so a frame can set CH1's position
                // without touching CH2's.
                var ch1 = new Instrument1916(ea, 0, _Folder + "/", board.GetVoltageSensor("Encoder1"), 1);
                var ch2 = new Instrument1916(ea, 0, _Folder + "/", board.GetVoltageSensor("Encoder2"), 2);

                // CH1 encoder (bytes 24-25) at 3454 counts = 4.216 V: port 3
                board.Receive(Bench.Put(Bench.Frame(0, 0, 0), 24, 3454 * 16));
                var three = ch1.RotaryPositions.GetPosition(SixteenPortValvePositions.Three);
                Assert.Equal(SixteenPortValvePositions.Three, ch1.CurrentPosition.Position);
                // The event's Filter carries the channel number as a string.
                Assert.Equal(("1", three), (published[published.Count - 1].Filter, published[published.Count - 1].Value));
                Assert.True(ch1.SetPosition(three));

                bool? heldOff = null;
                // Runs while channel 2 reports it is moving. Any ch1 move requested then is
                // expected to be refused.
                ea.GetEvent<RotaryValveIsMovingEvent>().Subscribe(e => { if (e.Filter == 2 && e.Value) heldOff = !ch1.SetPosition(three); });
                // CH2's encoder never reaches port 5 here, so its first attempt fails and is
                // written to CH2's own log.
                Assert.False(ch2.SetPosition(ch2.RotaryPositions.GetPosition(SixteenPortValvePositions.Five)));
                Assert.True(heldOff);
                Assert.Contains("Attempt 1 - Moving to position Position 5", File.ReadAllText(Path.Combine(_Folder, "CH2 16 PortRotaryValveDebugLog.txt")));
                // Once channel 2 has stopped, ch1 accepts the same request again.
                Assert.True(ch1.SetPosition(three));
            }
        }
    }
}
