/*
 * Tests ZenoLogger's serial protocol. The checksum and reply builders are internal static methods,
 * reached through reflection. The command helpers listen on a Prism EventAggregator for received
 * commands, set request flags and parameters, and publish finished replies. The set-time helper
 * records diagnostics when it fails. Each test makes its own aggregator, so subscriptions cannot
 * carry over between tests.
 */
using System.Linq;
using System.Reflection;
using Prism.Events;
using Xunit;
using ZenoLogger.Diagnostics;
using ZenoLogger.Enums;
using ZenoLogger.Events;
using ZenoLogger.Models;
using ZenoLogger.Utils;

namespace Belrador.Tests.Base
{
    public class DataLoggerTests
    {
        private static readonly Assembly ZenoLogger = typeof(ZenoLoggerCommunication).Assembly;

        // The frame logic is internal to ZenoLogger; it is reached here as ZenoLoggerCommunication reaches it.
        private static object CallInternal(string type, string method, params object[] args)
        {
            // A renamed type or method makes GetType or GetMethod return null, and the test then
            // fails with a NullReferenceException. Exceptions thrown inside the method arrive
            // wrapped in TargetInvocationException.
            return ZenoLogger.GetType(type).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
        }

        /// <summary>
        /// ResponseType is internal, so its values are built from their names with Enum.Parse.
        /// </summary>
        private static object Response(string name) => System.Enum.Parse(ZenoLogger.GetType("ZenoLogger.Enums.ResponseType"), name);

        [Fact]
        public void FrameChecksumAndTheThreeKindsOfReply()
        {
            const string frame = ".401 1 !";
            // The character codes of ".401 1 !" are 46+52+48+49+32+49+32+33 = 341, and 341 % 100 =
            // 41.
            short expected = (short)(frame.Sum(c => c) % 100);
            Assert.Equal(expected, (short?)CallInternal("ZenoLogger.Utils.CheckSumHelper", "GetCheckSum", frame));

            // The frame's bytes are put between a leading 1 and a trailing checksum, 0 and 13
            // (carriage return).
            var buffer = new[] { (byte)1 }.Concat(frame.Select(c => (byte)c)).Concat(new[] { (byte)expected, (byte)0, (byte)13 }).ToList();
            Assert.Equal(expected, (short?)CallInternal("ZenoLogger.Utils.CheckSumHelper", "GetCheckSumFromBuffer", buffer));

            const string creator = "ZenoLogger.Utils.DataLoggerResponseCreator";
            // Normal echoes the frame, InvalidCheckSum swaps the leading '.' for '?', and
            // InvalidCommand builds its reply from the code argument.
            Assert.Equal(frame, CallInternal(creator, "CreateResponse", Response("Normal"), frame, "401"));
            Assert.Equal("?401 1 !", CallInternal(creator, "CreateResponse", Response("InvalidCheckSum"), frame, "401"));
            Assert.Equal(".999 Invalid Command !", CallInternal(creator, "CreateResponse", Response("InvalidCommand"), ".999 !", "999"));
        }

        [Fact]
        public void EachHelperRaisesItsRequestFromTheReceivedCommand()
        {
            var eventAggregator = new EventAggregator();
            var received = eventAggregator.GetEvent<DataLoggerCommandReceivedEvent>();
            string reply = null;
            eventAggregator.GetEvent<DataLoggerCommandFinishedEvent>().Subscribe(e => reply = e.Parameters);

            // Each helper subscribes when it is constructed. The string it is given is compared
            // with a command parameter, so the stop helper built with "1" ignores StopSample for
            // "2".
            var start = new DataLoggerStartSampleHelper(eventAggregator, "2");
            var stop = new DataLoggerStopSampleHelper(eventAggregator, "1");
            var status = new DataLoggerCanisterStatusHelper(eventAggregator, "1");
            var move = new DataLoggerMoveToPositionHelper(eventAggregator, "1");
            var dump = new DataLoggerDataDumpHelper(eventAggregator);

            // The parameters are the flush minutes (5), the matched value ("2") and the sample
            // minutes (60).
            received.Publish(new DataLoggerCommandReceivedEventArgs(ZenoLoggerCommand.StartSample, new[] { "5", "2", "60" }));
            received.Publish(new DataLoggerCommandReceivedEventArgs(ZenoLoggerCommand.StopSample, new[] { "2" }));
            received.Publish(new DataLoggerCommandReceivedEventArgs(ZenoLoggerCommand.CanisterStatus, new[] { "1" }));
            // "07" is stored as "7", without its leading zero.
            received.Publish(new DataLoggerCommandReceivedEventArgs(ZenoLoggerCommand.MoveToPosition, new[] { "1", "07" }));
            // DataDump sets its request even when the parameters are null.
            received.Publish(new DataLoggerCommandReceivedEventArgs(ZenoLoggerCommand.DataDump, null));

            Assert.True(start.IsRemoteStartRequested);
            Assert.Equal(5, start.FlushDurationMinutes);
            Assert.Equal(60, start.SampleDurationMinutes);
            Assert.False(stop.IsRemoteStopRequested);
            Assert.True(status.IsCanisterStatusRequested);
            Assert.True(move.IsMoveToPostionRequested);
            Assert.Equal("7", move.PortPosition);
            Assert.True(dump.IsDataDumpRequested);

            // DataLogSequenceViewModel answers with its log's CSV rows (read through WPF's lock).
            dump.SendDataDump("rows");
            // SendDataDump wraps the rows as ".500 … !", publishes them on the finished event and
            // clears its own request.
            Assert.Equal(".500 rows !", reply);
            Assert.False(dump.IsDataDumpRequested);

            // The start helper also listens to the finished event and clears its request when the
            // finish matches.
            eventAggregator.GetEvent<DataLoggerCommandFinishedEvent>().Publish(new DataLoggerCommandFinishedEventArgs(ZenoLoggerCommand.StartSample, "2"));
            Assert.False(start.IsRemoteStartRequested);
        }

        [Fact]
        public void SetTimeWithNoTimeOrDateIsReportedAsFailed()
        {
            var eventAggregator = new EventAggregator();
            var helper = new DataLoggerSetTimeHelper(eventAggregator);
            // The diagnostics are in a private field, so they are read through reflection.
            var diagnostics = (RemoteSerialCommandDiagnosticsData)typeof(DataLoggerSetTimeHelper).GetField("_DiagnosticsData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(helper);

            // ".352 !" carries no parameters.
            eventAggregator.GetEvent<DataLoggerCommandReceivedEvent>().Publish(new DataLoggerCommandReceivedEventArgs(ZenoLoggerCommand.SetTime, new string[0]));
            // The blank gap in the message is where the missing time and date would go.
            Assert.Equal("Attempt to Set Time to   has failed", diagnostics.ErrorMessage);
        }
    }
}
