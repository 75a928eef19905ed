/*
 * Tests Belrador.Common's pressure-based flow rate, its fixed-size pressure queue and stability
 * check, the volume enum extensions, change stamping on cloned data objects, and copying
 * properties by name. Each test builds its own objects. The sleeps put real time between readings
 * and between the stamps being compared.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Belrador.Common.Collections;
using Belrador.Common.DTO;
using Belrador.Common.Enums;
using Belrador.Common.Extensions;
using Belrador.Common.Utils;
using Xunit;

namespace Belrador.Tests.Base
{
    public class CommonTests
    {
        [Fact]
        public void FlowRateComesFromThePressureRiseOverTheWindow()
        {
            // Three readings give two rates after the first, which is what IsFull needs here with
            // the 2 passed first.
            var tracker = new FlowRateTracker(2, 6.0, 14.7);
            // the first reading alone gives no rate, so none is recorded
            foreach (var pressure in new[] { 14.7, 22.05, 29.4 })
            {
                tracker.Enqueue(new FlowRateItem(pressure));
                // Without the sleep the readings would be almost simultaneous and the rate would
                // lose its time base.
                Thread.Sleep(250);
            }

            // half an atmosphere of rise into 6 L every quarter second: about 720 per minute
            Assert.True(tracker.IsFull);
            // Each step rises 7.35 psi, or 0.5 of 14.7, so 0.5 × 6 = 3 per 250 ms, × 240 = 720;
            // the lower bound leaves room for sleeps that overrun.
            Assert.InRange(tracker.FlowRate, 200, 740);
        }

        [Fact]
        public void FixedQueueDropsTheOldestReadingAndPressureStabilityCountsOutliers()
        {
            var tracker = new PressureTracker(4);
            // An empty tracker never counts as stable.
            Assert.False(tracker.IsStable(0.1, 0.5));
            // Five values go into four slots, so the first, 99.0, is dropped.
            foreach (var value in new[] { 99.0, 10.0, 10.05, 10.0, 12.0 }) tracker.Enqueue(value);

            Assert.Equal(4, tracker.Count);
            Assert.Equal(10.0, tracker.ToArray()[0]);
            // Only 12.0 is off by more than 0.1, one reading in four (0.25), which passes a 0.3
            // share and fails 0.2.
            Assert.True(tracker.IsStable(0.1, 0.3));
            Assert.False(tracker.IsStable(0.1, 0.2));
        }

        [Fact]
        public void CanisterVolumesAndNames()
        {
            // Masked and true volumes differ for the same canister, so callers must choose one;
            // Custom reports 0.
            Assert.Equal(1400, VolumeTypes.Canister1_4L.GetMaskedVolumeML());
            Assert.Equal(1290, VolumeTypes.Canister1_4L.GetTrueVolumeML());
            Assert.Equal(0, VolumeTypes.Custom.GetMaskedVolumeML());
            Assert.True(VolumeTypes.Custom.IsCustom());
            Assert.False(string.IsNullOrEmpty(VolumeTypes.Canister6L.GetDisplayName()));
        }

        [Fact]
        public void AStampedCloneLeavesTheOriginalsLastChanged()
        {
            // TrackChanges is set before Value so that the assignment stamps LastChanged.
            var original = new BelradorDataObject<double> { Name = "Gain", TrackChanges = true };
            original.Value = 1000;
            var stamped = original.LastChanged.TimestampUTC;

            var clone = original.DeepClone();
            Assert.Equal(stamped, clone.LastChanged.TimestampUTC);
            // The sleep keeps the clone's new stamp from equalling the copied one.
            Thread.Sleep(20);
            clone.TrackChanges = true;
            clone.Value = 1010;

            // The clone's change must not reach the original's LastChanged, so the two are
            // independent after DeepClone.
            Assert.Equal(stamped, original.LastChanged.TimestampUTC);
            Assert.NotEqual(stamped, clone.LastChanged.TimestampUTC);
        }

        public class Target
        {
            public string Name { get; set; }
            public double Volume { get; set; }
            public VolumeTypes Type { get; set; }
        }

        [Fact]
        public void ClassCopyFillsPropertiesByNameAndParsesEnums()
        {
            var copy = new Target();
            ClassCopyUtil.CopyFromSame(new Target { Name = "A", Volume = 6, Type = VolumeTypes.Canister6L }, copy);
            Assert.Equal("A", copy.Name);
            Assert.Equal(VolumeTypes.Canister6L, copy.Type);

            var filled = new Target();
            // String values are parsed to each property's type; "Unknown" matches no property and
            // is passed over without throwing, and Name stays unset.
            ClassCopyUtil.CopyFromParametersDictionary(new Dictionary<string, string>
            {
                { "Volume", "2.5" }, { "Type", "Canister15L" }, { "Unknown", "x" }
            }, filled);
            Assert.Equal(2.5, filled.Volume);
            Assert.Equal(VolumeTypes.Canister15L, filled.Type);
        }
    }
}
