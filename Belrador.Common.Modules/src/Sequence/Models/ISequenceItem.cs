/*
 * One row of a sequence table, carrying its identity, enabled and selected flags, run status,
 * nullable start and end times, and text noted against it.
 */
using System;
using Belrador.Common.Modules.Sequence.Enums;

namespace Belrador.Common.Modules.Sequence.Models
{
    public interface ISequenceItem
    {
        DateTime? EndTime { get; set; }

        string Error { get; set; }

        string ID { get; set; }

        bool IsEnabled { get; set; }

        bool IsSelected { get; set; }

        string Name { get; set; }

        string Notes { get; set; }

        string SequenceID { get; set; }

        DateTime? StartTime { get; set; }

        SequenceStatus Status { get; set; }

        string Warnings { get; set; }
    }
}
