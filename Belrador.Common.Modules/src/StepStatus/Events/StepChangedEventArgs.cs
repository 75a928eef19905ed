using Belrador.Common.Modules.ApplicationStatus.Events.Base;
using Belrador.Common.Modules.StepStatus.Enums;


namespace Belrador.Common.Modules.StepStatus.Events
{
    /// <summary>
    /// Provides data for the Process/Step Change Event
    /// </summary>
    /// <seealso cref="ProcessFilteredEventArgsBase{String}" />
    public class StepChangedEventArgs : ProcessFilteredEventArgsBase<string>
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StepChangedEventArgs"/> class.
        /// </summary>
        public StepChangedEventArgs()
            : this(string.Empty, StepStatusTypes.Visible)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepChangedEventArgs"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public StepChangedEventArgs(string id)
            : this(id, StepStatusTypes.Running)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepChangedEventArgs"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="status">The status.</param>
        public StepChangedEventArgs(string id, StepStatusTypes status)
            : this(id, status, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepChangedEventArgs" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="processName">Name of the process.</param>
        /// <param name="processGroup">The process group.</param>
        public StepChangedEventArgs(string id, string processName, string processGroup)
            : this(id, StepStatusTypes.Running, processName, processGroup)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepChangedEventArgs" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="status">The status.</param>
        /// <param name="processName">Name of the process.</param>
        /// <param name="processGroup">The process group.</param>
        public StepChangedEventArgs(string id, StepStatusTypes status,
            string processName, string processGroup)
            : this(id, status, string.Empty, processName, processGroup)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepChangedEventArgs" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="status">The status.</param>
        /// <param name="groupdId">The group identifier.</param>
        public StepChangedEventArgs(string id, StepStatusTypes status, string groupdId)
            : this(id, status, groupdId, "Any", "Any")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StepChangedEventArgs" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="status">The status.</param>
        /// <param name="groupId">The group identifier.</param>
        /// <param name="processName">Name of the process.</param>
        /// <param name="processGroup">The process group.</param>
        /// <param name="sender">The sender.</param>
        public StepChangedEventArgs(string id, StepStatusTypes status, string groupId, string processName, string processGroup, object sender = null)
            : base(id, processName, processGroup, "StepChanged", sender)
        {
            Id = id;
            Status = status;
            // GroupdId is stored but not read by the step lists, which match only on Id.
            GroupdId = groupId;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// The step item identifier
        /// </summary>
        /// <value>The group identifier.</value>
        public string GroupdId { get; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Id { get; }

        /// <summary>
        /// Item success state - (e.g. Pass, Fail,Hidden)
        /// </summary>
        /// <value>The status.</value>
        public StepStatusTypes Status { get; }

        #endregion Public Properties
    }
}
