namespace BelradorFP.Modules.StepStatus.Models
{
    /// <summary>
    /// One line of the step status panel: a step description, highlighted while it runs.
    /// </summary>
    public interface IStepStatusLine
    {
        string Description { get; }

        bool IsActive { get; }
    }
}
