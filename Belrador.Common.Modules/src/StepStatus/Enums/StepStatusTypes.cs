namespace Belrador.Common.Modules.StepStatus.Enums
{
    /// <summary>
    /// State of a step item. Running highlights the item; any other state shows it plainly.
    /// </summary>
    public enum StepStatusTypes
    {
        Visible,
        Running
    }
}
