/*
 * Supplies designer sample data: twenty channel-one benchmarks with restrictor RestrictorFlow.
 * Item i has position i*1000 and flow rate i*1.234, so i = 3 gives 3000 and 3.702, and its
 * timestamp is 25*i minutes after now.
 */
using System;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Enums;
using BelradorFP.Enums;

namespace Norlanex.Modules.FlowRateBenchmarks.Models
{
    public sealed class FlowRateBenchmarkCollection : CollectionBase<FlowRateBenchmarkItem>
    {
        public void AddDesignTimeItems()
        {
            var date = DateTime.Now;

            for (int i = 1; i < 21; i++)
            {
                Add(new FlowRateBenchmarkItem { Channel = Channel.One, Restrictor = RestrictorTypes.RestrictorFlow, Position = i * 1000, FlowRate = i * 1.234, TimeStamp = date.AddMinutes(i * 25) });
            }
        }
    }
}
