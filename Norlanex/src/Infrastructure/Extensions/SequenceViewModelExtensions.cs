/*
 * Extension methods on SequenceViewModel that query its Collection or SelectedItems for one
 * channel, change item state (queued, start item, schedule overlap errors) and spread start times
 * across selected items. FillSequenceItems takes one or two template items from GetFillTemplates
 * and assigns evenly spaced start times to the items GetItemsToFill returns, in wrap-around
 * position order. ValidateScheduleOverlaps gets its candidates from
 * GetItemsThatCanValidateOverlap, which yields null for fewer than two. Its walk then moves a
 * reference item from position to position and flags items that start too soon after it ends. All
 * shared state is held in the SequenceItem objects themselves. Failures are written to DebugLog,
 * turned into null results or dropped.
 */
using Belrador.Logging;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Modules.Configuration.Models;
using Norlanex.Modules.Configuration.Models.Channel;
using Norlanex.Modules.Sequence.Models;
using Norlanex.Modules.Sequence.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norlanex.Infrastructure.Extensions
{
    internal static class SequenceViewModelExtensions
    {
        /// <summary>
        /// Gives selected items start times spaced after a template item, but only when more than
        /// one item is selected and the selection does not mix Channel.One and Channel.Two. Channel
        /// settings come from the first selected item. Exceptions, such as a template with no
        /// StartTime making .Value throw, are logged to Paths.Current.Logs and the method returns
        /// without rethrowing. Items already updated before a failure keep their new values.
        /// </summary>
        public static void FillSequenceItems(this SequenceViewModel sequence, IConfiguration config)
        {
            try
            {
                if (sequence.SelectedItems.Count() > 1)
                {
                    bool hasChannelOne = sequence.SelectedItems.Any(q => q.Channel == Channel.One);
                    bool hasChannelTwo = sequence.SelectedItems.Any(q => q.Channel == Channel.Two);
                    if (hasChannelOne && hasChannelTwo)
                    {
                        return;
                    }

                    IChannelConfiguration channelConfig = config.GetChannelConfiguration(sequence.SelectedItems.First().Channel);
                    // Only fill-template items are considered as templates; the full selection is
                    // passed to GetItemsToFill later.
                    List<SequenceItem> items = sequence.SelectedItems.Where(q => q.IsFillTemplate())?.ToList();
                    if (items != null && items.Any())
                    {
                        // GetFillTemplates returns at most two items: a primary template and
                        // possibly a following one with the same rounded duration.
                        IEnumerable<SequenceItem> fillTemplates = GetFillTemplates(items, channelConfig.DefaultSampleDurationMins);
                        if (fillTemplates.Any())
                        {
                            DateTime earliestTime = fillTemplates.Min(q => q.StartTime.Value);
                            // Of the templates, the one with the earliest start time is used
                            // first.
                            SequenceItem fillTemplate = fillTemplates.First(q => q.StartTime.Value == earliestTime);
                            // Each slot is the template's duration plus one minute plus the pre-
                            // and post-flush times. Example: duration 30, pre-flush 2, post-flush
                            // 3 gives delayMinutes 6, so durationMin is 36, and a 10:00 template
                            // ends at 10:36.
                            double flushDurationMins = channelConfig.PreFlushDurationMins + channelConfig.PostFlushDurationMins;
                            double delayMinutes = 1.0 + flushDurationMins;
                            DateTime startTime = fillTemplate.StartTime.Value;
                            double durationMin = fillTemplate.DurationMinutes + delayMinutes;
                            DateTime endTime = fillTemplate.StartTime.Value.AddMinutes(durationMin);
                            DateTime now = DateTime.Now;
                            // While the chosen template's slot has already ended, it is dropped
                            // and the next remaining template is used. The next one is taken by
                            // list order, not by earliest start. If none are left, nothing is
                            // filled.
                            while (endTime < now)
                            {
                                fillTemplates = fillTemplates.Where(q => q.Position != fillTemplate.Position).ToList();
                                if (!fillTemplates.Any())
                                {
                                    return;
                                }

                                fillTemplate = fillTemplates.First();
                                startTime = fillTemplate.StartTime.Value;
                                durationMin = fillTemplate.DurationMinutes + delayMinutes;
                                endTime = fillTemplate.StartTime.Value.AddMinutes(durationMin);
                            }

                            ChannelPosition fillStartPosition = fillTemplate.Position;
                            // Items are ordered from the position after the template up to the
                            // highest, then wrap to the lowest positions. The template's own
                            // position is excluded.
                            IEnumerable<SequenceItem> itemsToFill = GetItemsToFill(sequence.SelectedItems, fillStartPosition, channelConfig.EnableContinuousSampling);
                            if (itemsToFill.Any())
                            {
                                // The default spacing is one template slot. Example: template at
                                // 10:00 with durationMin 36 puts fills at 10:36, 11:12, 11:48.
                                double intervalMinutes = durationMin;
                                // Two templates remain only if none was dropped in the loop above.
                                // Their start gap is used as the interval when it is longer than
                                // one slot. Example: templates at 10:00 and 11:00 give a 60-minute
                                // gap, which beats 36, so fills land at 11:00, 12:00 and so on.
                                if (fillTemplates.Count() == 2)
                                {
                                    SequenceItem nextTemplate = fillTemplates.First(q => q.Position != fillTemplate.Position);
                                    double totalMinutes = (nextTemplate.StartTime.Value - fillTemplate.StartTime.Value).TotalMinutes;
                                    if (totalMinutes > durationMin)
                                    {
                                        intervalMinutes = totalMinutes;
                                    }
                                }

                                int fillIndex = 1;
                                bool enableContinuousSampling = channelConfig.EnableContinuousSampling;
                                foreach (SequenceItem itemToFill in itemsToFill)
                                {
                                    // fillIndex advances only when an item is actually filled, so
                                    // skipped items leave no gap in the spacing.
                                    if (itemToFill.CanFill(enableContinuousSampling))
                                    {
                                        // Every filled item copies the template's raw
                                        // DurationMinutes. The slot's flush and one-minute padding
                                        // affect only the spacing.
                                        itemToFill.DurationMinutes = fillTemplate.DurationMinutes;
                                        itemToFill.StartTime = startTime.AddMinutes(intervalMinutes * (double)fillIndex);
                                        fillIndex++;
                                    }
                                }
                            }

                            return;
                        }

                        return;
                    }

                    return;
                }

                return;
            }
            catch (Exception exc)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, exc, "");
                return;
            }
        }

        /// <summary>
        /// Finds the completed item on a channel whose EndTime is closest to now, then looks it up
        /// again by position. It returns null when no item has completed or when any exception
        /// occurs.
        /// </summary>
        public static SequenceItem GetLastCompletedItem(this SequenceViewModel sequence, Channel channel)
        {
            DateTime now = DateTime.Now;
            try
            {
                if (!sequence.Collection.Any(q => q.Channel == channel && q.ChannelStatus == ChannelStatus.Completed))
                {
                    return null;
                }

                // Each completed item becomes (position, minutes since EndTime). A missing EndTime
                // counts as DateTime.MinValue, which gives a very large value, so such items are
                // chosen only when none has an end time.
                IEnumerable<Group<ChannelPosition, double>> completedItems = from q in sequence.Collection.Where(q => q.Channel == channel && q.ChannelStatus == ChannelStatus.Completed)
                                                                             select new Group<ChannelPosition, double>(q.Position, (now - (DateTime?)q.EndTime.GetValueOrDefault(DateTime.MinValue)).Value.TotalMinutes);
                if (completedItems == null || !completedItems.Any())
                {
                    return null;
                }

                // The smallest elapsed time marks the most recent end. FirstOrDefault takes the
                // first item when two have equal values.
                double minMinutesSinceEndTime = completedItems.Min(q => q.MinutesSinceEndTime);
                Group<ChannelPosition, double> lastCompleted = completedItems.FirstOrDefault(q => q.MinutesSinceEndTime == minMinutesSinceEndTime);
                if (lastCompleted == null)
                {
                    return null;
                }

                return sequence.GetSequenceItem(channel, lastCompleted.Position);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first item in Collection matching both channel and position, or null if
        /// there is no match or an exception occurs.
        /// </summary>
        public static SequenceItem GetSequenceItem(this SequenceViewModel sequence, Channel channel, ChannelPosition position)
        {
            try
            {
                return sequence.Collection.FirstOrDefault((SequenceItem s) => s.Channel == channel && s.Position == position);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Both selection checks count all selected items; the channel argument takes no part in
        /// either.
        /// </summary>
        internal static bool GetAreAnyItemsSelected(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.SelectedItems.Any();
        }

        internal static bool GetAreMultipleItemsSelected(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.SelectedItems.Count() > 1;
        }

        internal static bool GetCanAnyItemRun(this SequenceViewModel sequence, Channel channel, bool enableContinuousSampling)
        {
            return sequence.Collection.Any(q => q.Channel == channel && q.CanRun(enableContinuousSampling));
        }

        internal static bool GetCanAnySelectedItemRun(this SequenceViewModel sequence, Channel channel, bool enableContinuousSampling)
        {
            return sequence.SelectedItems.Any(q => q.Channel == channel && q.CanRun(enableContinuousSampling));
        }

        /// <summary>
        /// Returns false at once when the channel has no start item. Otherwise it reports whether
        /// any start item on the channel can run under the given continuous-sampling flag.
        /// </summary>
        internal static bool GetCanAnyStartItemRun(this SequenceViewModel sequence, Channel channel, bool enableContinuousSampling)
        {
            if (!sequence.Collection.Any(q => q.Channel == channel && q.IsStartItem))
            {
                return false;
            }

            return sequence.Collection.Any(q => q.Channel == channel && q.IsStartItem && q.CanRun(enableContinuousSampling));
        }

        internal static SequenceItem GetFirstAutoSampleItem(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.Collection.FirstOrDefault(q => q.Channel == channel && q.IsAutoSampleRun);
        }

        internal static SequenceItem GetFirstAutoSampleItemThatCanRun(this SequenceViewModel sequence, Channel channel, bool enableContinuousSampling)
        {
            return sequence.Collection.FirstOrDefault(q => q.Channel == channel && q.IsAutoSampleRun && q.CanRun(enableContinuousSampling));
        }

        internal static SequenceItem GetFirstItemInCountdown(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.Collection.FirstOrDefault((SequenceItem t) => t.Channel == channel && t.ChannelStatus == ChannelStatus.CountDown);
        }

        /// <summary>
        /// An item counts as missed when it is not running, has a start time earlier than now and
        /// has no Elapsed value. Items with no StartTime fall back to now, fail the strict
        /// less-than test and are never reported.
        /// </summary>
        internal static SequenceItem GetFirstItemMissed(this SequenceViewModel sequence, Channel channel)
        {
            DateTime now = DateTime.Now;
            return sequence.Collection.FirstOrDefault((SequenceItem q) => q.Channel == channel && !q.IsRunning() && q.StartTime.GetValueOrDefault(now) < now && !q.Elapsed.HasValue);
        }

        internal static SequenceItem GetFirstItemQueued(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.Collection.FirstOrDefault(q => q.Channel == channel && q.IsQueued());
        }

        internal static SequenceItem GetFirstItemRunning(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.Collection.FirstOrDefault(q => q.Channel == channel && q.IsRunning());
        }

        internal static SequenceItem GetFirstItemThatCanRun(this SequenceViewModel sequence, Channel channel, bool enableContinuousSampling)
        {
            return sequence.Collection.FirstOrDefault(q => q.Channel == channel && q.CanRun(enableContinuousSampling));
        }

        /// <summary>
        /// Among scheduled, runnable items on the channel, returns the one with the earliest
        /// StartTime. Ties go to the first in collection order.
        /// </summary>
        internal static SequenceItem GetFirstScheduledItemThatCanRun(this SequenceViewModel sequence, Channel channel, bool enableContinuousSampling)
        {
            IEnumerable<SequenceItem> scheduledItems = from q in sequence.Collection.Where(q => q.Channel == channel && q.CanRun(enableContinuousSampling) && q.IsScheduled())
                                                       select q;
            if (scheduledItems == null || !scheduledItems.Any())
            {
                return null;
            }

            // Nullable Min skips null start times. If every candidate's StartTime is null, the
            // minimum is null and the first candidate with a null start matches.
            DateTime? earliestStartTime = scheduledItems.Min((SequenceItem q) => q.StartTime);
            return scheduledItems.FirstOrDefault(q => q.StartTime == earliestStartTime);
        }

        internal static SequenceItem GetFirstSelectedItemThatCanRun(this SequenceViewModel sequence, Channel channel, bool enableContinuousSampling)
        {
            return sequence.SelectedItems.FirstOrDefault(q => q.Channel == channel && q.CanRun(enableContinuousSampling));
        }

        internal static SequenceItem GetFirstStartItemThatCanRun(this SequenceViewModel sequence, Channel channel, bool enableContinuousSampling)
        {
            return sequence.Collection.FirstOrDefault(q => q.Channel == channel && q.IsStartItem && q.CanRun(enableContinuousSampling));
        }

        internal static bool GetIsAnyItemAnAutoSampleRun(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.Collection.Any(q => q.Channel == channel && q.IsAutoSampleRun);
        }

        internal static bool GetIsAnyItemAnAutoSampleRunAndCanRun(this SequenceViewModel sequence, Channel channel, bool enableContinuousSampling)
        {
            return sequence.Collection.Any(q => q.Channel == channel && q.IsAutoSampleRun && q.CanRun(enableContinuousSampling));
        }

        internal static bool GetIsAnyItemQueued(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.Collection.Any(q => q.Channel == channel && q.IsQueued());
        }

        internal static bool GetIsAnyItemRunning(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.Collection.Any(q => q.Channel == channel && q.IsRunning());
        }

        /// <summary>
        /// Returns 0 when nothing on the channel can run; otherwise returns the number of runnable
        /// items on the channel.
        /// </summary>
        internal static int GetItemsToCompleteCount(this SequenceViewModel sequence, Channel channel, bool enableContinuousSampling)
        {
            if (!GetCanAnyItemRun(sequence, channel, enableContinuousSampling))
            {
                return 0;
            }

            return sequence.Collection.Count(q => q.Channel == channel && q.CanRun(enableContinuousSampling));
        }

        /// <summary>
        /// Finds the next runnable item after a position on the channel. A channel with only one
        /// item yields null.
        /// </summary>
        internal static SequenceItem GetNextItemDownFromPosition(this SequenceViewModel sequence, Channel channel, ChannelPosition position, bool enableContinuousSampling)
        {
            if (sequence.Collection.Count((SequenceItem q) => q.Channel == channel) == 1)
            {
                return null;
            }

            // When the channel holds exactly 16 items and the position is Sixteen, or exactly 8
            // and the position is Eight, the search wraps around. In that case it takes the first
            // runnable item in collection order whose numeric position is above 1.
            if ((sequence.Collection.Count((SequenceItem q) => q.Channel == channel) == 16 && position == ChannelPosition.Sixteen) || (sequence.Collection.Count((SequenceItem q) => q.Channel == channel) == 8 && position == ChannelPosition.Eight))
            {
                return sequence.Collection.FirstOrDefault((SequenceItem q) => q.Channel == channel && (int)q.Position > 1 && q.CanRun(enableContinuousSampling));
            }

            // Without wrap-around, the result is the first runnable item in collection order with
            // a numeric position above the given one. It is null when none exists.
            return sequence.Collection.FirstOrDefault((SequenceItem q) => q.Channel == channel && (int)q.Position > (int)position && q.CanRun(enableContinuousSampling));
        }

        /// <summary>
        /// Every item on the channel counts except those whose status is Disabled.
        /// </summary>
        internal static int GetNumberOfEnabledPositions(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.Collection.Count((SequenceItem q) => q.Channel == channel && q.ChannelStatus != ChannelStatus.Disabled);
        }

        /// <summary>
        /// Resets the channel state of every queued item on the channel. If any reset throws, the
        /// exception is swallowed and items after the failing one stay queued.
        /// </summary>
        internal static void ResetQueuedItems(this SequenceViewModel sequence, Channel channel)
        {
            if (GetIsAnyItemQueued(sequence, channel))
            {
                try
                {
                    // ToList captures the queued items before ResetChannelState changes them, so
                    // the loop works on a fixed set.
                    sequence.Collection.Where(q => q.Channel == channel && q.IsQueued()).ToList().ForEach(delegate (SequenceItem q)
                    {
                        q.ResetChannelState();
                    });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Makes the given item the channel's only start item. It does this by clearing IsStartItem
        /// on every item of that channel before setting it on the item. A null, running or disabled
        /// item leaves all flags unchanged.
        /// </summary>
        internal static void SetSequenceItemAsStartItem(this SequenceViewModel sequence, SequenceItem item)
        {
            if ((object)item != null && !item.IsRunning() && !item.IsDisabled())
            {
                sequence.Collection.Where(q => q.Channel == item.Channel).ToList().ForEach(delegate (SequenceItem q)
                {
                    q.IsStartItem = false;
                });
                item.IsStartItem = true;
            }
        }

        /// <summary>
        /// Puts every runnable item on the channel into the queued state. Runnability is always
        /// judged with continuous sampling off, whatever the channel configuration says. Exceptions
        /// are swallowed.
        /// </summary>
        internal static void UpdateCanRunItemsToQueued(this SequenceViewModel sequence, Channel channel)
        {
            if (GetCanAnyItemRun(sequence, channel, false))
            {
                try
                {
                    sequence.Collection.Where(q => q.Channel == channel && q.CanRun(false)).ToList().ForEach(delegate (SequenceItem q)
                    {
                        q.SetQueuedState();
                    });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Walks the channel's overlap-checkable items from a reference item and flags items whose
        /// start falls inside its slot. Stale ScheduleOverlap errors are cleared from items that no
        /// longer fall inside. Exceptions are logged to Paths.Current.Logs.
        /// </summary>
        internal static void ValidateScheduleOverlaps(this SequenceViewModel sequence, Channel channel)
        {
            try
            {
                IList<SequenceItem> itemsThatCanValidateOverlap = sequence.GetItemsThatCanValidateOverlap(channel);
                if (itemsThatCanValidateOverlap == null)
                {
                    return;
                }

                if (itemsThatCanValidateOverlap.Count() < 2)
                {
                    return;
                }

                // The reference item is chosen in this order: the running item, then the start
                // item, then the first item in position and start-time order.
                SequenceItem startItem = itemsThatCanValidateOverlap.FirstOrDefault((SequenceItem item) => item.IsRunning());
                if (startItem == null)
                {
                    startItem = itemsThatCanValidateOverlap.FirstOrDefault((SequenceItem q) => q.IsStartItem);
                }

                if (startItem == null)
                {
                    startItem = itemsThatCanValidateOverlap.First();
                }

                if (startItem.ChannelError == ChannelError.ScheduleOverlap)
                {
                    startItem.ClearErrorAndErrorMessage();
                }

                // Remaining items exclude the reference item and any running item. Running items
                // are never flagged or cleared by this pass.
                List<SequenceItem> remainingItems = itemsThatCanValidateOverlap.Where(q => q.Position != startItem.Position && !q.IsRunning()).ToList();
                do
                {
                    if (!remainingItems.Any())
                    {
                        return;
                    }

                    // The reference slot ends at its start plus DurationMinutes. A missing
                    // StartTime counts as now. Example: 10:00 plus 30 minutes ends at 10:30.
                    DateTime endTime = startItem.StartTime.GetValueOrDefault(DateTime.Now).AddMinutes(startItem.DurationMinutes);
                    // These queries are lazy and read remainingItems and startItem each time they
                    // are enumerated. This is why the Any checks below see the list after the
                    // Remove.
                    IEnumerable<SequenceItem> lowerItems = (from q in remainingItems
                                                            where (int)q.Position < (int)startItem.Position
                                                            select q);
                    IEnumerable<SequenceItem> higherItems = (from q in remainingItems
                                                             where (int)q.Position > (int)startItem.Position
                                                             select q);
                    foreach (SequenceItem higherItem in higherItems)
                    {
                        // An item is flagged when it starts before endTime plus one minute. For a
                        // slot ending at 10:30, a 10:30 start is flagged and a 10:31 start is not.
                        // An item with no StartTime makes the comparison false, so it is never
                        // flagged here.
                        if (higherItem.StartTime < endTime.AddMinutes(1.0))
                        {
                            higherItem.SetScheduleOverlapError();
                        }
                        else if (higherItem.ChannelError == ChannelError.ScheduleOverlap)
                        {
                            higherItem.ClearErrorAndErrorMessage();
                        }
                    }

                    foreach (SequenceItem lowerItem in lowerItems)
                    {
                        if (lowerItem.StartTime < endTime.AddMinutes(1.0))
                        {
                            lowerItem.SetScheduleOverlapError();
                        }
                        else if (lowerItem.ChannelError == ChannelError.ScheduleOverlap)
                        {
                            lowerItem.ClearErrorAndErrorMessage();
                        }
                    }

                    // Removing the reference item keeps it out of later passes. The first
                    // reference was never in the list, so its removal has no effect.
                    remainingItems.Remove(startItem);
                    // The walk moves to the lowest higher position. Once no higher item remains,
                    // it moves to the lowest lower position, and it stops when neither exists.
                    if (higherItems.Any())
                    {
                        startItem = higherItems.OrderBy((SequenceItem q) => q.Position).First();
                    }
                    else
                    {
                        if (!lowerItems.Any())
                        {
                            return;
                        }

                        startItem = lowerItems.OrderBy((SequenceItem q) => q.Position).First();
                    }
                }
                while (remainingItems.Any((SequenceItem i) => i.ChannelError == ChannelError.None));
            }
            catch (Exception exc)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, exc, "");
            }
        }

        private static bool GetCanAnyItemValidateOverlap(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.Collection.Any(q => q.Channel == channel && q.CanValidateOverlap());
        }

        /// <summary>
        /// Counts start items on each of Channel.One and Channel.Two separately. When a channel has
        /// more than one, the flag is cleared on all its items, so that channel is left with no
        /// start item rather than one.
        /// </summary>
        public static void EnforceOnlyOneStartItemPerChannel(this SequenceViewModel sequence)
        {
            int channelOneStartItems = sequence.Collection.Count((SequenceItem q) => q.Channel == Channel.One && q.IsStartItem);
            int channelTwoStartItems = sequence.Collection.Count((SequenceItem q) => q.Channel == Channel.Two && q.IsStartItem);
            if (channelOneStartItems > 1)
            {
                sequence.Collection.Where(q => q.Channel == Channel.One).ToList().ForEach(delegate (SequenceItem q)
                {
                    q.IsStartItem = false;
                });
            }

            if (channelTwoStartItems > 1)
            {
                sequence.Collection.Where(q => q.Channel == Channel.Two).ToList().ForEach(delegate (SequenceItem q)
                {
                    q.IsStartItem = false;
                });
            }
        }

        /// <summary>
        /// Picks the primary template in this order: the running item, then the start item, then
        /// the lowest-position item. A second template is added only if it meets the conditions
        /// below. The defaultDurationMinutes argument takes no part in the result.
        /// </summary>
        private static IEnumerable<SequenceItem> GetFillTemplates(IEnumerable<SequenceItem> items, double defaultDurationMinutes)
        {
            List<SequenceItem> templates = new List<SequenceItem>();
            SequenceItem firstTemplate = items.FirstOrDefault((SequenceItem q) => q.IsRunning());
            if (firstTemplate == null)
            {
                firstTemplate = items.FirstOrDefault((SequenceItem q) => q.IsStartItem);
            }

            if (firstTemplate == null)
            {
                ChannelPosition lowestPosition = items.Min((SequenceItem q) => q.Position);
                firstTemplate = items.FirstOrDefault((SequenceItem q) => q.Position == lowestPosition);
                if (firstTemplate == null)
                {
                    return templates;
                }
            }

            templates.Add(firstTemplate);
            // The second candidate is the lowest position above the primary. Only when no higher
            // position exists is the lowest position below the primary considered.
            if (items.Count() > 1)
            {
                ChannelPosition position = firstTemplate.Position;
                IEnumerable<SequenceItem> lowerSource = from q in items
                                                        where (int)q.Position < (int)position
                                                        select q;
                List<SequenceItem> lowerItems = ((lowerSource != null) ? lowerSource.ToList() : null);
                IEnumerable<SequenceItem> higherSource = from q in items
                                                         where (int)q.Position > (int)position
                                                         select q;
                List<SequenceItem> higherItems = ((higherSource != null) ? higherSource.ToList() : null);
                if (higherItems != null && higherItems.Any())
                {
                    SequenceItem nextHigherItem = higherItems.OrderBy((SequenceItem q) => q.Position).First();
                    // Convert.ToInt32 rounds durations to the nearest whole minute, with halves
                    // going to the even value, so 29.6 and 30.4 both match as 30. The candidate
                    // must also start strictly later than the primary.
                    if (Convert.ToInt32(nextHigherItem.DurationMinutes) == Convert.ToInt32(firstTemplate.DurationMinutes) && nextHigherItem.StartTime.Value > firstTemplate.StartTime.Value)
                    {
                        templates.Add(nextHigherItem);
                    }
                }
                else if (lowerItems != null && lowerItems.Any())
                {
                    SequenceItem nextLowerItem = lowerItems.OrderBy((SequenceItem q) => q.Position).First();
                    if (Convert.ToInt32(nextLowerItem.DurationMinutes) == Convert.ToInt32(firstTemplate.DurationMinutes) && nextLowerItem.StartTime.Value > firstTemplate.StartTime.Value)
                    {
                        templates.Add(nextLowerItem);
                    }
                }
            }

            return templates;
        }

        /// <summary>
        /// Returns null unless at least two items on the channel can validate overlap. Otherwise it
        /// returns them ordered by position, then by start time.
        /// </summary>
        private static IList<SequenceItem> GetItemsThatCanValidateOverlap(this SequenceViewModel sequence, Channel channel)
        {
            if (!GetCanAnyItemValidateOverlap(sequence, channel))
            {
                return null;
            }

            if (GetNumberOfItemsThatCanValidateOverlap(sequence, channel) < 2)
            {
                return null;
            }

            return sequence.Collection.Where(q => q.Channel == channel && q.CanValidateOverlap()).OrderBy((SequenceItem q) => q.Position).ThenBy((SequenceItem q) => q.StartTime)
                .ToList();
        }

        /// <summary>
        /// Keeps fillable items other than the start position. It orders those above the start
        /// position ascending, then those below it ascending. Example: start Five with positions
        /// One to Eight gives Six, Seven, Eight, One, Two, Three, Four.
        /// </summary>
        private static IEnumerable<SequenceItem> GetItemsToFill(IEnumerable<SequenceItem> items, ChannelPosition fillStartPosition, bool enableContinuousSampling)
        {
            List<SequenceItem> result = new List<SequenceItem>();
            IEnumerable<SequenceItem> source = items.Where(q => q.CanFill(enableContinuousSampling) && q.Position != fillStartPosition);
            List<SequenceItem> candidates = ((source != null) ? source.ToList() : null);
            if (candidates == null || !candidates.Any())
            {
                return result;
            }

            List<SequenceItem> lowerItems = new List<SequenceItem>();
            List<SequenceItem> higherItems = new List<SequenceItem>();
            foreach (SequenceItem candidate in candidates)
            {
                if ((int)candidate.Position > (int)fillStartPosition)
                {
                    higherItems.Add(candidate);
                }
                else
                {
                    lowerItems.Add(candidate);
                }
            }

            foreach (SequenceItem higherItem in higherItems.OrderBy((SequenceItem q) => q.Position))
            {
                result.Add(higherItem);
            }

            foreach (SequenceItem lowerItem in lowerItems.OrderBy((SequenceItem q) => q.Position))
            {
                result.Add(lowerItem);
            }

            return result;
        }

        private static int GetNumberOfItemsThatCanValidateOverlap(this SequenceViewModel sequence, Channel channel)
        {
            return sequence.Collection.Count(q => q.Channel == channel && q.CanValidateOverlap());
        }

        /// <summary>
        /// A completed row's position with the minutes since it ended (GetLastCompletedItem).
        /// </summary>
        private sealed class Group<TKey, TValue>
        {
            /// <summary>
            /// Used only inside GetLastCompletedItem, with ChannelPosition keys and double minute
            /// values.
            /// </summary>
            public Group(TKey position, TValue minutesSinceEndTime)
            {
                Position = position;
                MinutesSinceEndTime = minutesSinceEndTime;
            }

            public TKey Position { get; }

            public TValue MinutesSinceEndTime { get; }
        }
    }
}
