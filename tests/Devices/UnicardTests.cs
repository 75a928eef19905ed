/*
 * Drives a UnicardController for board 7 that has no serial port. Bench hands 32-byte board frames
 * straight to the controller's private frame processor by reflection and returns a copy of the
 * host frame built in reply. Each test can therefore set outputs and calibration, feed a frame,
 * and check calibrated readings, output bytes, the GC-ready inputs, the settings and calibration
 * files, heater safety trips and published events. BenchMap names board channels with the logical
 * names the tests use. Each test gets its own temp folder, which the controller reads its settings
 * and calibration from when built and writes its files to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Belrador.Common.Enums;
using Belrador.MVVM.Utils.Serialization;
using Belrador.SL2.Controllers;
using Belrador.SL2.Interfaces;
using Belrador.SL2.Models;
using Belrador.SL2.Models.Base;
using Belrador.SL2.Models.Serializable;
using Belrador.SLX.Events;
using Prism.Events;
using Xunit;

namespace Belrador.Tests.Devices
{
    public interface IBenchSignals
    {
        bool Purge { get; }
        bool Ready { get; }
        ICalibration<double> Inlet { get; }
        ICalibration<double> Encoder1 { get; }
        ICalibration<double> Encoder2 { get; }
        ICalibration<double> Oven { get; }
        ICalibration<double> Trap { get; }
    }

    /// <summary>An instrument's map as Norlanex writes one: logical names over board channels.</summary>
    public sealed class BenchMap : MapBase, IBenchSignals
    {
        public override string CalibrationPath => null;
        public override string SettingsPath => null;
        /// <summary>
        /// Tests reach a mapped channel by its logical name (Purge, Ready, Inlet, Oven) and an
        /// unmapped one by its board name (Solenoid2, GCIn2, PressureSensors2); in the last test
        /// only mapped channels publish events, and they publish under their logical names.
        /// </summary>
        public bool Purge => SetMapItemKey<bool>("Solenoid1");
        public bool Ready => SetMapItemKey<bool>("GCIn1");
        public ICalibration<double> Inlet => SetMapItemKey<ICalibration<double>>("PressureSensors1");
        public ICalibration<double> Encoder1 => SetMapItemKey<ICalibration<double>>("VoltageSensor1");
        public ICalibration<double> Encoder2 => SetMapItemKey<ICalibration<double>>("VoltageSensor3");
        public ICalibration<double> Oven => SetMapItemKey<ICalibration<double>>("TemperatureZone1");
        public ICalibration<double> Trap => SetMapItemKey<ICalibration<double>>("TemperatureZone2");
    }

    public sealed class GcConfig : IGCConfiguration
    {
        private GCType _GCType;
        public event PropertyChangedEventHandler PropertyChanged;
        public GCType GCType
        {
            get => _GCType;
            // Raises PropertyChanged on every set, whether or not the value changed; the GC-ready
            // test changes GCType mid-run, and the next frame already follows the new type.
            set { _GCType = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(GCType))); }
        }
    }

    /// <summary>
    /// A board controller without a port (comport 0). Receive hands a frame to the controller's
    /// ProcessUnicard as its Read does after the serial port delivered one.
    /// </summary>
    internal sealed class Bench : UnicardController<BenchMap>
    {
        /// <summary>
        /// Board 7 matches byte 0 of every frame and the Unicard7 file names. The trailing slash
        /// puts the settings, calibration and log files directly in the test folder, where the
        /// tests look for them.
        /// </summary>
        public Bench(string folder, IEventAggregator ea = null, IGCConfiguration gc = null) : base(new UnicardControllerParameters
        {
            BoardNumber = 7, EventAggregator = ea ?? new EventAggregator(), Map = new BenchMap(), GCConfiguration = gc,
            CalibrationDirectory = folder + "/", SettingsDirectory = folder + "/", LogDirectory = folder + "/"
        })
        { }

        public IAnalogInConfig AnalogIn(string name) => ConfigureAnalogIn(name);
        public IVoltageSensorConfig Voltage(string name) => ConfigureVoltageSensor(name);
        public ITemperatureZoneConfig Zone(string name) => ConfigureTemperatureZone(name);
        public void InverseGCReady(bool value) => SetInverseGCReady(value);
        public void MposBits(bool value) => SetIsMPOSBitsEnabled(value);

        /// <summary>Stands in for the board's read and write when set.</summary>
        public Action OnCommunicate { get; set; }

        protected override void Communicate()
        {
            // With OnCommunicate set, the base read and write never run, which lets a test make a
            // tick's board I/O throw.
            if (OnCommunicate == null) { base.Communicate(); } else { OnCommunicate(); }
        }

        /// <summary>Configures an encoder channel as Norlanex's Instrument1900 does.</summary>
        public void Encoder(string name)
        {
            // With gain 1000 and zero 0, the 2048 counts of a 0x8000 word stay 2048. Multiplied by
            // 0.0012207 that gives 2.4999936, the 2.49999 asserted for Encoder1.
            Voltage(name).SetValueMultiple(0.0012207);
            GetVoltageSensor(name).Gain.SetValue(1000);
            GetVoltageSensor(name).Zero.SetValue(0);
        }

        public byte[] Receive(byte[] frame)
        {
            // Private members are reached by name, and the field is looked up on UnicardController
            // because a private base field is not visible through the derived type. If
            // _ProcessUnicard, Process or GetOutput is renamed, the lookup returns null and the
            // call throws NullReferenceException.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var process = typeof(UnicardController).GetField("_ProcessUnicard", flags).GetValue(this);
            process.GetType().GetMethod("Process", flags).Invoke(process, new object[] { frame, true });
            // Returns a copy, so an array returned earlier keeps the bytes of its own call
            // whatever later calls do.
            return (byte[])((byte[])process.GetType().GetMethod("GetOutput", flags).Invoke(process, null)).Clone();
        }

        /// <summary>32-byte board frame: tc fills the four thermocouple words, raw all analog words.</summary>
        public static byte[] Frame(byte gcBits, int tc, int raw)
        {
            var frame = new byte[32];
            frame[0] = 7;
            frame[1] = gcBits;
            // Fifteen words sit at even offsets 2 to 30. The four at offsets 2, 4, 6 and 8 take
            // tc; the other eleven take raw.
            for (var i = 2; i < 32; i += 2) Put(frame, i, i < 10 ? tc : raw);
            return frame;
        }

        public static byte[] Put(byte[] frame, int index, int raw)
        {
            // Writes the low byte first. The byte casts drop any bits above 16, so raw must lie
            // within 0 to 65535.
            frame[index] = (byte)raw;
            frame[index + 1] = (byte)(raw >> 8);
            return frame;
        }
    }

    public class UnicardTests : IDisposable
    {
        /// <summary>
        /// Raw thermocouple words that the controller reads as 25 C, 300 C and 0 C, as the
        /// assertions show.
        /// </summary>
        private const int TC_25C = 24920, TC_300C = 54958, TC_0C = 22180;
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public UnicardTests() => Directory.CreateDirectory(_Folder);

        public void Dispose() => Directory.Delete(_Folder, true);

        [Fact]
        public void BoardFrameBecomesCalibratedReadingsAndOutputsBecomeTheHostFrame()
        {
            using (var board = new Bench(_Folder))
            {
                board.AnalogIn("AnalogIn1").SetIsPressureSensor(true);
                board.AnalogIn("AnalogIn1").SetSensorRange(14.5);
                board.AnalogIn("AnalogIn2").SetIsVoltageSensor(true);
                board.Encoder("Encoder1");
                board.GetAnalogOut("AnalogOut1").SetValue(13);
                board.GetAnalogOut("AnalogOut2").SetValue(200);
                board.GetSolenoid("Purge").SetValue(true);
                board.GetGCOut("GCOut1").SetValue(true);
                board.GetLED("LED1").SetValue(true);
                board.GetTwoPosValve("TwoPosA").SetValue(true);
                board.GetTemperatureZone("Oven").Controller.SetHeaterMax(200);
                board.GetTemperatureZone("Oven").Controller.SetSetpoint(100);

                // GC-ready 1 closed, zone 1 at 25 C, zone 4 open (raw 0), every analog word 0x8000
                var frame = Bench.Put(Bench.Frame(0x40, TC_25C, 0x8000), 2, 0);
                // The word at offset 2 is set to 0, and the assertions below read it as
                // TemperatureZone4 at -200, while Oven still reads 25.
                var first = board.Receive(frame);
                var second = board.Receive(frame);

                Assert.Equal(25, board.GetTemperatureZone("Oven").Value);
                Assert.Equal(-200, board.GetTemperatureZone("TemperatureZone4").Value);
                // counts 2048 -> 1200 * 2048 / 1000 - 180 = 2277
                Assert.Equal(8.0607, board.GetAnalogIn("AnalogIn1").Value);
                // AnalogIn2, set up as a voltage sensor, gives 2277 / 1000 = 2.277. AnalogIn3,
                // left unconfigured, and VoltageSensor2 give the calibrated counts, 2277.
                // AnalogIn1, with range 14.5, gives 2277 * 14.5 / 4096 = 8.06066, asserted rounded
                // as 8.0607.
                Assert.Equal(2.277, board.GetAnalogIn("AnalogIn2").Value);
                Assert.Equal(2277, board.GetAnalogIn("AnalogIn3").Value);
                // Inlet (PressureSensors1) reads 2277 * 50 / 4096 = 27.7954 after rounding, so its
                // default range acts as 50.
                Assert.Equal(27.7954, board.GetPressureSensor("Inlet").Value);
                Assert.Equal(2277, board.GetVoltageSensor("VoltageSensor2").Value);
                Assert.Equal(2.49999, board.GetVoltageSensor("Encoder1").Value, 5);
                // Bit 0x40 of byte 1 closes GC-ready 1; with no GC configuration given, it sets
                // Ready and leaves GCIn2 false.
                Assert.True(board.GetGCIn("Ready").Value);
                Assert.False(board.GetGCIn("GCIn2").Value);

                // heaters stay off until a frame has arrived; 13 is sent as 12
                Assert.Equal(0, first[13]);
                // Byte 0 is the board number. Bytes 1 and 2 are the two analog outputs (13 sent as
                // 12, then 200). Byte 7 carries Purge as 143, the same value the settings test
                // checks. Byte 13, the Oven heater, is 200, its heater maximum, with the zone at
                // 25 C under a 100 C setpoint.
                Assert.Equal(new byte[] { 7, 12, 200, 0, 0, 0, 0, 143, 126, 237, 0, 0, 0, 200, 255, 13 }, second);
            }
        }

        [Fact]
        public void ATickWhoseBoardReadThrowsLeavesTheNextTickToRun()
        {
            using (var board = new Bench(_Folder))
            {
                var ticks = 0;
                board.OnCommunicate = () => { ticks++; throw new IOException("port gone"); };
                // MainRunTime is private and takes an AutoResetEvent; each call below runs one
                // tick and bumps ticks once.
                var tick = typeof(UnicardController).GetMethod("MainRunTime", BindingFlags.Instance | BindingFlags.NonPublic);

                tick.Invoke(board, new object[] { new System.Threading.AutoResetEvent(false) });
                tick.Invoke(board, new object[] { new System.Threading.AutoResetEvent(false) });
                // Two: the first tick's IOException was handled inside MainRunTime, since Invoke
                // would otherwise throw TargetInvocationException and fail the test, and the
                // second tick still reached Communicate.
                Assert.Equal(2, ticks);
            }
        }

        [Fact]
        public void GcReadyContactFollowsTheGcTypeAndTheInverseFlag()
        {
            var gc = new GcConfig { GCType = GCType.GC6890 };
            using (var board = new Bench(_Folder, gc: gc))
            {
                var frame = Bench.Frame(0x40, TC_25C, 0);
                board.Receive(frame);
                Assert.True(board.GetGCIn("Ready").Value);
                Assert.False(board.GetGCIn("GCIn2").Value);

                gc.GCType = GCType.Other;
                board.Receive(frame);
                // Under GCType.Other the same 0x40 bit reads the other way: Ready is false and
                // GCIn2 is true. The change takes effect on the next frame, without rebuilding the
                // board.
                Assert.False(board.GetGCIn("Ready").Value);
                Assert.True(board.GetGCIn("GCIn2").Value);

                board.InverseGCReady(true);
                board.Receive(frame);
                // InverseGCReady flips Ready back for the same frame bits.
                Assert.True(board.GetGCIn("Ready").Value);
            }
        }

        [Fact]
        public void HostFrameCarriesMposBitsTheLinkBitOnceAndHoldsHeatersWhileEveryZoneReadsZero()
        {
            using (var board = new Bench(_Folder))
            {
                board.GetMultiPositionValve("MultiPositionValve").SetValue(3);
                board.GetGCOut("GCOut1").SetValue(true);
                board.GetTemperatureZone("Oven").Controller.SetHeaterMax(200);
                board.GetTemperatureZone("Oven").Controller.SetSetpoint(100);
                var zero = Bench.Frame(0, TC_0C, 0);
                // SendLinkActive marks only the next host frame: its byte 0 is 7 + 64, and the
                // frame after it has 7 again.
                board.SendLinkActive();

                var output = board.Receive(zero);
                Assert.Equal(7 + 64, output[0]);
                Assert.Equal(63 - 1, output[8]);
                output = board.Receive(zero);
                Assert.Equal(7, output[0]);
                // Every zone reads 0 C, so the Oven heater byte stays 0 despite the 100 C setpoint
                // and the heater maximum of 200.
                Assert.Equal(0, output[13]);

                // one zone warm: the next frame drives the heater again
                board.Receive(Bench.Put(Bench.Frame(0, TC_0C, 0), 8, TC_25C));
                // After a frame with one zone at 25 C, the reply to the next all-zero frame has
                // 200 in byte 13, so a single warm frame releases the hold.
                Assert.Equal(200, board.Receive(zero)[13]);

                // MPOS-bit mode: bit0 = !GCOut1, bit1 = !GCOut2, bits 2-4 from the table, bit7 = MPOSBit1
                board.MposBits(true);
                board.GetMPOSBit("MPOSBit1").SetValue(true);
                // In 0b10011110, MPOSBit1 sets bit 7 and position 3 sets all of bits 2 to 4. Bit 1
                // is set because GCOut2 is off, and bit 0 is clear because GCOut1 is on.
                Assert.Equal(0b10011110, board.Receive(zero)[8]);
            }
        }

        [Fact]
        public void CalibrationSetpointsAreAppliedSavedAndLoadedBackAndSettingsGetDefaults()
        {
            using (var board = new Bench(_Folder))
            {
                var defaults = File.ReadAllText(Path.Combine(_Folder, "Unicard7Settings.xml"));
                Assert.Contains("GCReadyContactType", defaults);
                // Building the Bench has already written Unicard7Settings.xml with default
                // entries.
                Assert.Contains("CommFailCountThreshold", defaults);
                var inlet = board.GetPressureSensor("Inlet");
                inlet.Gain.Setpoint = 1000;
                inlet.Zero.Setpoint = 0;
                // A setpoint is only staged: Gain still reads its default 1200 until ApplySetpoint
                // is called.
                Assert.Equal(1200, inlet.Gain.Value);
                inlet.Gain.ApplySetpoint();
                inlet.Zero.ApplySetpoint();
                board.Receive(Bench.Frame(0, TC_25C, 0x8000));
                // Gain 1000 and zero 0 keep 0x8000 at 2048 counts, and 2048 * 50 / 4096 = 25.0.
                Assert.Equal(25.0, inlet.Value);
                board.SaveCalibrationData();
            }

            // Calibration is saved under the board channel name, PressureSensors1, not under
            // Inlet.
            Assert.Contains("<Key>PressureSensors1</Key>", File.ReadAllText(Path.Combine(_Folder, "Unicard7.xml")));
            using (var board = new Bench(_Folder))
            {
                Assert.Equal(1000, board.GetPressureSensor("Inlet").Gain.Value);
                Assert.Equal(0, board.GetPressureSensor("Inlet").Zero.Value);
                Assert.Equal(1200, board.GetPressureSensor("PressureSensors2").Gain.Value);
                // A new Bench on the same folder loads the saved Inlet values, while
                // PressureSensors2 keeps the defaults 1200 and 180.
                Assert.Equal(180, board.GetPressureSensor("PressureSensors2").Zero.Value);
            }
        }

        [Fact]
        public void SettingsFileEntriesOfThisBoardAreApplied()
        {
            var settings = new SettingsCollection();
            settings.Settings.Add(new SettingsItem { BoardNumber = 7, Name = "InverseGCReady", Value = true });
            settings.Settings.Add(new SettingsItem { BoardNumber = 8, Name = "IsSolenoidsInversed", Value = true });
            // Written before the Bench is built, and the Bench reads it at construction; only
            // entries with BoardNumber 7 take effect.
            new BelradorFileSerializationHelper<SettingsCollection>().Serialize(Path.Combine(_Folder, "Unicard7Settings.xml"), settings);

            using (var board = new Bench(_Folder))
            {
                board.GetSolenoid("Purge").SetValue(true);
                var output = board.Receive(Bench.Frame(0x40, TC_25C, 0));
                Assert.False(board.GetGCIn("Ready").Value);
                // InverseGCReady from the file turns Ready false on 0x40. Byte 7 is the same 143
                // as without settings, so board 8's IsSolenoidsInversed entry was ignored.
                Assert.Equal(143, output[7]);
            }
        }

        [Fact]
        public void ZoneOverItsMaximumOrRisingTooSlowlyTripsShutsItsHeaterAndPublishesSafety()
        {
            var ea = new EventAggregator();
            var trips = new List<SafetyEventArgs>();
            ea.GetEvent<SafetyEvent>().Subscribe(trips.Add);
            using (var board = new Bench(_Folder, ea))
            {
                foreach (var (name, max) in new[] { ("Oven", 200.0), ("Trap", 500.0) })
                {
                    board.Zone(name).SetSafetyConfig(new SafetyConfig(true, -100, max, minRiseRate: 2, maxFaultCount: 2,
                        maxRiseRateFaultCount: 1, logDirectory: _Folder + "/"));
                    var zone = board.GetTemperatureZone(name);
                    zone.Controller.SetHeaterMax(255);
                    zone.Controller.SetSetpoint(400);
                    // the 8 s start-up delay of the zone's SafetyController is over
                    var controller = zone.Controller.GetType().GetField("_SafetyController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(zone.Controller);
                    // Clears the private start-up delay flag so the safety checks run on the first
                    // frames; these field names must match the controller's fields.
                    controller.GetType().GetField("_IsInitialDelay", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller, false);
                }

                // both zones hold at 300 C with the heaters at full power
                var frame = Bench.Frame(0, TC_300C, 0);
                // Oven is over its 200 maximum, while Trap at 300 stays under its 500.
                for (var i = 0; i < 4; i++) board.Receive(frame);
                Assert.Single(trips);
                Assert.Equal("Oven", trips[0].PropertyName);
                Assert.Equal("Max Temp Exceeded: 300 (200)", trips[0].Message);
                Assert.Equal(7, trips[0].BoardNumber);
                var oven = board.GetTemperatureZone("Oven");
                Assert.True(oven.IsSafetyTripped);
                Assert.Equal(0, oven.HeaterMax);
                Assert.Equal(-220, oven.Setpoint);
                // A tripped zone keeps HeaterMax at 0 and the setpoint at -220: SetSetpoint
                // returns false and changes nothing.
                Assert.False(oven.Controller.SetSetpoint(150));
                Assert.Equal(-220, oven.Setpoint);
                // The reply holds the Oven heater byte at 0 after the trip.
                Assert.Equal(0, board.Receive(frame)[13]);

                // 20 readings give a rise of 0 < 2, the second slow rise trips
                for (var i = 0; i < 20; i++) board.Receive(frame);
                Assert.Equal(2, trips.Count);
                // The count reaches exactly 2 and Trap's HeaterMax drops to 0, so this second trip
                // is Trap's slow rise, and the already tripped Oven publishes nothing more.
                Assert.Equal("Rise Rate too slow: 300 (300)", trips[1].Message);
                Assert.Equal(0, board.GetTemperatureZone("Trap").HeaterMax);
                Assert.True(board.SafetyTrips.IsAnySafetyTripped);
                // The trip is also written to HeaterSafetyLog.txt in the logDirectory given to
                // SafetyConfig.
                Assert.Contains("Max Temp Exceeded", File.ReadAllText(Path.Combine(_Folder, "HeaterSafetyLog.txt")));
            }
        }

        [Fact]
        public void MappedComponentsPublishTheirEventOnChangeWithBoardAndName()
        {
            var ea = new EventAggregator();
            var solenoids = new List<SolenoidEventArgs>();
            var pressures = new List<PressureSensorEventArgs>();
            ea.GetEvent<SolenoidEvent>().Subscribe(solenoids.Add);
            ea.GetEvent<PressureSensorEvent>().Subscribe(pressures.Add);
            using (var board = new Bench(_Folder, ea))
            {
                board.GetSolenoid("Purge").SetValue(true);
                board.GetSolenoid("Purge").SetValue(true);
                board.GetSolenoid("Solenoid2").SetValue(true);
                board.Receive(Bench.Frame(0, TC_25C, 0x8000));
                // RefreshComponent publishes Purge's current value again even though that value
                // did not change.
                board.RefreshComponent("Purge");

                // Two events, both for Purge. Unmapped Solenoid2 publishes nothing. Of the two
                // equal sets and the refresh, only two publish, which fits publishing on change
                // plus the refresh.
                Assert.Equal(2, solenoids.Count);
                Assert.All(solenoids, e => Assert.Equal(("Purge", (byte)7, true), (e.PropertyName, e.BoardNumber, e.Value)));
                Assert.Single(pressures);
                // One pressure event, from Inlet's reading of the frame; the unmapped pressure
                // channels publish none.
                Assert.Equal(("Inlet", 27.7954), (pressures[0].PropertyName, pressures[0].Value));
            }
        }
    }
}
