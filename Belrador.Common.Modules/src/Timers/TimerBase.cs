using Belrador.Common.Modules.Process;
using Belrador.Common.Modules.StepStatus.Enums;
using System;
using System.Threading;

namespace Belrador.Common.Modules.Timers
{
    /// <summary>
    /// A timed work step. It reports status, error, elapsed time and step state through an
    /// IProcessStatusPublisher, and runs synchronously through DoWork.
    /// </summary>
    public abstract class TimerBase : AbstractTimer
    {
        #region Private Fields

        private string _Description;
        private string _GroupId;
        private string _Name;
        private readonly IProcessStatusPublisher _ProcessStatusPublisher;
        private object _Tag;
        private string _UniqueId;
        private IProcessStatusPublisher _IsContinueEnabledPublisher;

        #endregion Private Fields
      
        #region Constructors

        public TimerBase(IProcessStatusPublisher processStatusPublisher, int interval = 500) : base(interval)
        {
            // The status publisher is required. By default it also serves as the continue-enabled
            // publisher until InjectIsContinueEnabledPublisher replaces it.
            _ProcessStatusPublisher = processStatusPublisher ?? throw new ArgumentNullException(nameof(processStatusPublisher), "processStatusPublisher cannot be null");
            _IsContinueEnabledPublisher = processStatusPublisher;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public virtual string Description
        {
            get { return _Description; }
            protected set { SetProperty(ref _Description, value); }
        }

        /// <summary>
        /// Injects the is continue enabled publisher.
        /// </summary>
        /// <param name="isContinueEnabledPublisher">The is continue enabled publisher.</param>
        internal void InjectIsContinueEnabledPublisher(IProcessStatusPublisher isContinueEnabledPublisher)
        {
            _IsContinueEnabledPublisher = isContinueEnabledPublisher;
        }

        /// <summary>
        /// Gets the error text for this step.
        /// </summary>
        /// <value>The error text for this step.</value>
        public virtual string Error
        {
            get
            {
                // Status and Error are read live from the publisher, so these values are shared by
                // every step that uses the same publisher.
                return _ProcessStatusPublisher.Error;
            }
        }

        /// <summary>
        /// Gets the group identifier.
        /// </summary>
        /// <value>The group identifier.</value>
        public virtual string GroupId
        {
            get { return _GroupId; }
            protected set { SetProperty(ref _GroupId, value); }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [Obsolete("Please Use Description.")]
        public virtual string Name
        {
            get { return _Name; }
            protected set { SetProperty(ref _Name, value); }
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public virtual string Status
        {
            get
            {
                return _ProcessStatusPublisher.Status;
            }
        }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>The tag.</value>
        public object Tag
        {
            set { _Tag = value; }
            get { return _Tag; }
        }

        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        public virtual string UniqueId
        {
            get { return _UniqueId; }
            protected set { SetProperty(ref _UniqueId, value); }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Does the work.
        /// </summary>
        /// <returns><c>true</c> if work was successful; otherwise, <c>false</c>.</returns>
        public virtual bool DoWork()
        {
            try
            {
                // If Start returns false, the timer never starts, and Finish and Skip are not
                // called.
                if (Start() == false) { return false; }

                StartTimer();

                // This blocks the calling thread and polls every Interval milliseconds, while
                // ticks run on timer threads. The loop ends when a flag is set or the timer is
                // disabled.
                while (IsTimerRunning)
                {
                    if (
                        IsStopped ||
                        IsSkipped ||
                        (CanContinue && IsContinued) ||
                        IsTimedOut ||
                        IsErrored ||
                        IsEnabled == false)
                    { break; }

                    Thread.Sleep(Interval);
                }

                // After this point the flags are checked in priority order: timeout, then error,
                // then skip, then continue, then stop.
                StopTimer();

                if (IsTimedOut)
                {
                    // A timeout returns false before Finish is called. The base OnTimeOut records
                    // an error text made from UniqueId.
                    OnTimeOut();

                    return false;
                }

                if (IsErrored) { return false; }
                // Skip's return value is ignored. A skipped step still goes on to Finish, and its
                // result decides the return value.
                if (IsSkipped) { Skip(); }

                // Continue turns the continue option off again through the continue publisher, and
                // then Finish runs.
                if (CanContinue && IsContinued) { OnContinue(); }

                var isFinished = Finish();

                // Finish still runs for a stopped step, but the result is always false.
                if (IsStopped) { return false; }

                return isFinished;
            }
            catch (Exception ex)
            {
                // The base OnErrorThrown throws, so this return is reached only when an override
                // swallows the exception.
                OnErrorThrown(ex);

                return false;
            }
        }

        /// <summary>
        /// Called when [continue].
        /// </summary>
        protected virtual void OnContinue()
        {
            SetIsContinueEnabled(false);
        }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="T:System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Description)) { return base.ToString(); }

            return Description;
        }

        /// <summary>
        /// Clears all.
        /// </summary>
        protected virtual void ClearAll()
        {
            _ProcessStatusPublisher.ClearAll();
        }

        /// <summary>
        /// Clears the elapsed.
        /// </summary>
        protected virtual void ClearElapsed()
        {
            _ProcessStatusPublisher.ClearElapsed();
        }

        /// <summary>
        /// Clears the error.
        /// </summary>
        protected virtual void ClearError()
        {
            _ProcessStatusPublisher.ClearError();
        }

        /// <summary>
        /// Clears the status.
        /// </summary>
        protected virtual void ClearStatus()
        {
            _ProcessStatusPublisher.ClearStatus();
        }

        /// <summary>
        /// Finishes this instance.
        /// </summary>
        /// <returns><c>true</c> if finished; otherwise, <c>false</c>.</returns>
        protected virtual bool Finish()
        {
            return true;
        }

        /// <summary>
        /// Determines whether [is errored or skipped].
        /// </summary>
        /// <returns><c>true</c> if [is errored or skipped]; otherwise, <c>false</c>.</returns>
        protected bool IsErroredOrSkipped()
        {
            if (IsErrored) { return true; }
            if (IsSkipped) { return true; }

            return false;
        }

        /// <summary>
        /// Called when [time out].
        /// </summary>
        protected virtual void OnTimeOut()
        {
            // Example: a UniqueId of "S4" gives the text "S4) Timed Out.".
            SetError($"{UniqueId}) Timed Out.");
        }

        /// <summary>
        /// Sets the elapsed.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if set elapsed; otherwise, <c>false</c>.</returns>
        protected virtual bool SetElapsed(TimeSpan value)
        {
            return _ProcessStatusPublisher.SetElapsed(value);
        }

        /// <summary>
        /// Sets the error.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if [set error]; otherwise, <c>false</c>.</returns>
        protected virtual bool SetError(string value)
        {
            return _ProcessStatusPublisher.SetError(value);
        }

        /// <summary>
        /// Sets the status.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if [set status]; otherwise, <c>false</c>.</returns>
        protected virtual bool SetStatus(string value)
        {
            return _ProcessStatusPublisher.SetStatus(value);
        }

        /// <summary>
        /// Sets the is continue enabled.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        protected virtual void SetIsContinueEnabled(bool value)
        {
            _IsContinueEnabledPublisher.SetIsContinueEnabled(value);
        }

        /// <summary>
        /// Sets the state of the step.
        /// </summary>
        /// <param name="status">The status.</param>
        protected virtual void SetStepState(StepStatusTypes status)
        {
            _ProcessStatusPublisher.SetStepState(UniqueId, status);
        }

        /// <summary>
        /// Sets the state of the step with group identifier.
        /// </summary>
        /// <param name="status">The status.</param>
        protected virtual void SetStepStateWithGroupId(StepStatusTypes status)
        {
            // Reports the state under the GroupId, so every item listening for that id changes
            // together.
            _ProcessStatusPublisher.SetStepState(GroupId, status);
        }

        /// <summary>
        /// Sets the state of the step with unique and group identifier.
        /// </summary>
        /// <param name="status">The status.</param>
        protected virtual void SetStepStateWithUniqueAndGroupId(StepStatusTypes status)
        {
            // Reports under UniqueId and also passes GroupId, so both the step and its group can
            // react.
            _ProcessStatusPublisher.SetStepState(UniqueId, status, GroupId);
        }

        /// <summary>
        /// Skips this instance.
        /// </summary>
        /// <returns><c>true</c> if skipped; otherwise, <c>false</c>.</returns>
        protected virtual bool Skip()
        {
            return true;
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        /// <returns><c>true</c> if step started; otherwise, <c>false</c>.</returns>
        protected virtual bool Start()
        {
            return true;
        }

        /// <summary>
        /// Starts the timer.
        /// </summary>
        protected override void StartTimer()
        {
            base.StartTimer();
        }

        #endregion Methods
    }
}
