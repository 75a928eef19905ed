/*
 * A step item in a WPF step-status display: read-only id, description, column and status, with
 * setters for status and brushes. DeepClone returns the concrete StepItem.
 */
using System.Windows.Media;
using Belrador.Common.Modules.StepStatus.Enums;

namespace Belrador.Common.Modules.StepStatus.Models
{
    public interface IStepItem
    {
        int ColumnIndex { get; }

        string Description { get; }

        string Id { get; }

        StepStatusTypes Status { get; }

        StepItem DeepClone();

        void SetBackground(SolidColorBrush brush);

        void SetForeGround(SolidColorBrush brush);

        void SetStatus(StepStatusTypes status);
    }
}
