/*
 * Declares the XML root for saved flow-rate benchmarks under the type name FlowRateBenchmarks. All
 * model behaviour comes from CollectionModelBase, with FlowRateBenchmarkCollection as the list.
 */
using System;
using System.Xml.Serialization;
using Belrador.MVVM.Models.Base;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using BelradorFP.Enums;
using BelradorFP.Extensions;

namespace Norlanex.Modules.FlowRateBenchmarks.Models
{
    [Serializable, XmlType(TypeName = "FlowRateBenchmarks")]
    public class FlowRateBenchmarksModel : CollectionModelBase<FlowRateBenchmarkCollection, FlowRateBenchmarkItem>
    {
    }
}
