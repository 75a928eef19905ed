namespace BelradorFP.Modules.StepStatus.Models
{
    /// <summary>
    /// The step status panel: a title and four step lines.
    /// </summary>
    public interface IStepStatusController
    {
        string Title { get; }

        IStepStatusLine StepStatusLine1 { get; }

        IStepStatusLine StepStatusLine2 { get; }

        IStepStatusLine StepStatusLine3 { get; }

        IStepStatusLine StepStatusLine4 { get; }
    }
}
