/*
 * Base class for runnable processes that report their state through a Prism event aggregator,
 * keyed by a name and a process group. Every constructor ends in Initialize, which creates the
 * busy and start-time publishers, the group-busy and continue-enabled view models, and a
 * ProcessCommands object that wraps PerformProcess as the Start command. Start resets the run
 * state and marks the process busy; Completed clears busy and the start time. During a run,
 * PerformWork executes TimerBase steps one at a time and keeps the current one in _Step. Stop,
 * Skip and Continue act on that step and pass down to any running sub-process.
 */
using Belrador.Common.Modules.ApplicationStatus.Events;
using Belrador.Common.Modules.ApplicationStatus.Publishers;
using Belrador.Common.Modules.ApplicationStatus.ViewModels;
using Belrador.Common.Modules.Process.Commands;
using Belrador.Common.Modules.StepStatus.Events;
using Belrador.Common.Modules.StepStatus.Models;
using Belrador.Common.Modules.Timers;
using Belrador.MVVM.Commands;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

namespace Belrador.Common.Modules.Process
{
	[DebuggerStepThrough]
	public abstract class ProcessBase : EventAggregatorBindableBase, IProcessStatus, IProcessCommands
	{
		#region Fields

		/// <summary>
		/// Busy state of the whole process group; it drives Enable and Disable of this process's
		/// Start command.
		/// </summary>
		private IsBusyViewModel _GroupIsBusyViewModel;

		private IsBusyPublisher _IsBusyPub;

		private ProcessCommands _ProcessCommands;

		private ProcessStartTimePublisher _ProcessStartTimePub;

		private IsContinueEnabledViewModel _IsContinueEnabledViewModel;

		/// <summary>
		/// Step most recently run by PerformWork. Stop, Skip and Continue act on it, and it is
		/// cleared when a run starts.
		/// </summary>
		private TimerBase _Step;

		/// <summary>
		/// Set only while StartSubProcess runs a child, so command actions propagate to that child.
		/// </summary>
		private ProcessBase _SubProcess;

		private bool _Disposed;

        #endregion Fields

        #region Constructors

        public ProcessBase(IEventAggregator eventAggregator) : base(eventAggregator)
		{
			// Defaults: Name is the runtime type name, and ProcessGroup is the text before the
			// first comma of the assembly's full name, which is its simple name.
			var t = GetType();

			Name = t.Name;

			var assemblyName = t.Assembly.FullName.Split(',')[0];

            ProcessGroup = assemblyName;

            ProcessStatusPublisher = new ProcessStatusPublisher(EventAggregator, Name, ProcessGroup);

			Initialize();
		}

		/// <summary>
		/// Subscriptions go directly to the Stop command's executing event on the ProcessCommands
		/// object. This class's own Stop handling is wired separately in
		/// SubscribeToProcessCommands.
		/// </summary>
		public event EventHandler StopCommandExecuting
		{
			add
			{
				if(_ProcessCommands != null)
				{
					_ProcessCommands.StopCommandExecuting += value;
				}
			}

			remove
			{
				if(_ProcessCommands != null)
				{
					_ProcessCommands.StopCommandExecuting -= value;
				}
			}
		}

		public ProcessBase(IEventAggregator eventAggregator, string name, string processGroup) : base(eventAggregator)
		{
			Name = name;

			ProcessGroup = processGroup;

			ProcessStatusPublisher = new ProcessStatusPublisher(EventAggregator, Name, ProcessGroup);

			Initialize();
		}

		public string InstanceID { get; set; }

		public string UniqueName
		{
			// A null InstanceID leaves a trailing space after the name.
			get { return Name + " " + InstanceID; }
		}

		/// <summary>
		/// Uses the given status publisher instead of creating one; Elapsed, Error and Status read
		/// from it.
		/// </summary>
		public ProcessBase(IEventAggregator eventAggregator, string name, string processGroup, IProcessStatusPublisher processStatusPublisher) : base(eventAggregator)
		{
			Name = name;

			ProcessGroup = processGroup;

			ProcessStatusPublisher = processStatusPublisher;

			Initialize();
		}

		/// <summary>
		/// Null collections are ignored, and nothing is published when EventAggregator is null.
		/// Items are tagged with this process's Name and ProcessGroup.
		/// </summary>
		protected virtual void PublishStepItems(IEnumerable<StepItem> stepItems, int columnIndex = 0)
		{
			if(stepItems == null)
			{
				return;
			}

			EventAggregator?.GetEvent<StepItemsAddedEvent>().Publish(new StepItemsAddedEventArgs(stepItems, columnIndex, Name, ProcessGroup));
		}

		#endregion Constructors

		#region Events

		public event EventHandler Completed;

		#endregion Events

		#region Properties

		public TimeSpan Elapsed
		{
			get { return ProcessStatusPublisher.Elapsed; }
		}

		public string Error
		{
			get { return ProcessStatusPublisher.Error; }
		}

		public System.Exception Exception { get; set; }

		public bool IsBusy
		{
			// Reads the published busy value. It is set true when Start executes and false on
			// Completed, and StartSubProcess sets it around a child run.
			get { return _IsBusyPub.Value; }
		}

		public bool IsStopped { get; private set; }

		public string Name { get; }

		public string ProcessGroup { get; }

		public BelradorCommand SkipCommand
		{
			get { return _ProcessCommands.SkipCommand; }
		}

		public BelradorCommand StartCommand
		{
			get { return _ProcessCommands.StartCommand; }
		}

		public string Status
		{
			get { return ProcessStatusPublisher.Status; }
		}

		public BelradorCommand StopCommand
		{
			get { return _ProcessCommands.StopCommand; }
		}

		protected IProcessStatusPublisher ProcessStatusPublisher { get; private set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Body of the Start command, handed to ProcessCommands. A sub-process runs it directly
		/// through StartSubProcess instead.
		/// </summary>
		protected abstract bool PerformProcess(object arg);

        /// <summary>
        /// Affects only the Start command. The group-busy handler uses this pair, so the other
        /// commands stay as they are.
        /// </summary>
        public void Disable()
        {
            _ProcessCommands.StartCommand.Disable();
        }

		public virtual void DisableAllCommands()
		{
			_ProcessCommands.DisableAllCommands();
		}

        public void Enable()
        {
            _ProcessCommands.StartCommand.Enable();
        }

        public virtual void EnableAllCommands()
		{
			_ProcessCommands.EnableAllCommands();
		}

        public BelradorCommand ContinueCommand
        {
            get { return _ProcessCommands.ContinueCommand; }
        }

        public override string ToString()
		{
			if(!string.IsNullOrEmpty(Name))
			{
				return Name;
			}

			return base.ToString();
		}

		internal void SetProcessStartTime(DateTime? value)
		{
			_ProcessStartTimePub.SetValue(value);
		}

		protected virtual void CleanUp()
		{
			// Drops the step reference without disposing the step.
			_Step = null;
		}

		protected void ClearAll()
		{
			ProcessStatusPublisher.ClearAll();
		}

		/// <summary>
		/// Refuses to run when the previous step was stopped, so after Stop every later step in the
		/// same run returns false until Start clears _Step. In a sub-process, the root process's
		/// status publisher is injected into the step. The step's exception, if any, is copied to
		/// Exception, and the result is whatever DoWork returns.
		/// </summary>
		protected virtual bool PerformWork(TimerBase step)
		{
			if(_Step != null && _Step.IsStopped)
			{
				return false;
			}

			_Step = step;

			if(_ParentProcess != null)
			{
				_Step.InjectIsContinueEnabledPublisher(_ParentProcess.ProcessStatusPublisher);
			}

			var retVal = _Step.DoWork();

			if(_Step?.Exception != null)
			{
				Exception = _Step.Exception;
			}

			return retVal;
		}

		/// <summary>
		/// Same as PerformWork but without the stopped-step check, so it still runs after Stop.
		/// </summary>
		protected virtual bool PerformWorkIgnoreIsStopped(TimerBase step)
		{
			_Step = step;

			if(_ParentProcess != null)
			{
				_Step.InjectIsContinueEnabledPublisher(_ParentProcess.ProcessStatusPublisher);
			}

			var retVal = _Step.DoWork();

			if(_Step?.Exception != null)
			{
				Exception = _Step.Exception;
			}

			return retVal;
		}

		/// <summary>
		/// The callback runs after DoWork whatever its result. It does not run when the
		/// stopped-step check returns early or when DoWork throws.
		/// </summary>
		protected bool PerformWork(TimerBase step, Action onCallBack)
		{
			if(_Step != null && _Step.IsStopped)
			{
				return false;
			}

			_Step = step;

			if(_ParentProcess != null)
			{
				_Step.InjectIsContinueEnabledPublisher(_ParentProcess.ProcessStatusPublisher);
			}

			var retVal = _Step.DoWork();

			if(_Step?.Exception != null)
			{
				Exception = _Step.Exception;
			}

			onCallBack();

			return retVal;
		}

		/// <summary>
		/// Same as the overload above, but the step itself is passed to the callback.
		/// </summary>
		protected bool PerformWork(TimerBase step, Action<object> onCallBack)
		{
			if(_Step != null && _Step.IsStopped)
			{
				return false;
			}

			_Step = step;

			if(_ParentProcess != null)
			{
				_Step.InjectIsContinueEnabledPublisher(_ParentProcess.ProcessStatusPublisher);
			}

			var retVal = _Step.DoWork();

			if(_Step?.Exception != null)
			{
				Exception = _Step.Exception;
			}

			onCallBack(step);

			return retVal;
		}

		/// <summary>
		/// Same again, but the caller's value is passed to the callback.
		/// </summary>
		protected bool PerformWork<T>(TimerBase step, T obj, Action<T> onCallBack)
		{
			if(_Step != null && _Step.IsStopped)
			{
				return false;
			}

			_Step = step;

			if(_ParentProcess != null)
			{
				_Step.InjectIsContinueEnabledPublisher(_ParentProcess.ProcessStatusPublisher);
			}

			var retVal = _Step.DoWork();

			if(_Step?.Exception != null)
			{
				Exception = _Step.Exception;
			}

			onCallBack(obj);

			return retVal;
		}

		protected void SetElapsed(TimeSpan value)
		{
			ProcessStatusPublisher.SetElapsed(value);
		}

		protected void SetError(string value)
		{
			ProcessStatusPublisher.SetError(value);
		}

		protected void SetStartCanExecuteFunction(Func<bool> startCanExecuteFunction)
		{
			if(_ProcessCommands != null)
			{
				_ProcessCommands.SetStartCanExecuteFunction(startCanExecuteFunction);
			}
		}

		protected void SetStatus(string value)
		{
			ProcessStatusPublisher.SetStatus(value);
		}

		/// <summary>
		/// Parent links always point at the root: if A starts B and B starts C, both B and C get A
		/// as _ParentProcess. While the child runs, _SubProcess holds it so Stop, Skip and Continue
		/// reach it. A null process throws ArgumentNullException.
		/// </summary>
		protected bool StartSubProcess(ProcessBase process, object args)
		{
			_SubProcess = process ?? throw new ArgumentNullException("process", "process cannot be null");

            if(_ParentProcess == null)
            {
                _SubProcess._ParentProcess = this;
            }
            else
            {
                _SubProcess._ParentProcess = this._ParentProcess;
            }

			// The sub-process's busy flag and start time cover only this call and are reset
			// afterwards, also if PerformProcess throws.
			_SubProcess.SetProcessStartTime(DateTime.Now);
			_SubProcess.SetIsBusy(true);

			bool retVal;

			try
			{
				retVal = _SubProcess.PerformProcess(args);

				// The child's exception replaces this process's Exception only when the child has
				// one.
				if(_SubProcess?.Exception != null)
				{
					Exception = _SubProcess.Exception;
				}
			}
			finally
			{
				_SubProcess.SetIsBusy(false);
				_SubProcess.SetProcessStartTime(null);

				_SubProcess = null;
			}

			return retVal;
		}

		/// <summary>
		/// Ignored while this process is itself busy, so a running process never disables its own
		/// Start. Otherwise Start is disabled while the group is busy and enabled again when the
		/// group is idle.
		/// </summary>
		private void GroupIsBusyViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(IsBusy)
			{
				return;
			}

			if(_GroupIsBusyViewModel.IsBusy)
			{
				Disable();
			}
			else if(!_GroupIsBusyViewModel.IsBusy)
			{
				Enable();
			}
		}

        private ProcessBase _ParentProcess;

        private void Initialize()
		{
			InitializePublishers();

			InitializeGroupIsBusyViewModel();

            InitializeIsContinueEnabledViewModel();

            InitializeProcessCommands();
		}


        private void InitializeIsContinueEnabledViewModel()
        {
            _IsContinueEnabledViewModel = new IsContinueEnabledViewModel(EventAggregator, Name, true, this.ProcessGroup, true);
            SubscribeToIsContinueEnabledPropertyChanged();
        }

        private void SubscribeToIsContinueEnabledPropertyChanged()
        {
            if (_IsContinueEnabledViewModel == null)
            {
                return;
            }

            _IsContinueEnabledViewModel.PropertyChanged += IsContinueEnabledViewModel_PropertyChanged;
        }

        /// <summary>
        /// Copies the continue-enabled flag onto the Continue command on every property change of
        /// the view model.
        /// </summary>
        private void IsContinueEnabledViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_IsContinueEnabledViewModel.IsContinueEnabled)
            {
                _ProcessCommands.EnableContinue();
            }
            else
            {
                _ProcessCommands.DisableContinue();
            }
        }



        internal void SetIsBusy(bool value)
		{
			// IsBusy reads back this published value.
			_IsBusyPub?.SetValue(value);
		}

		private void InitializeGroupIsBusyViewModel()
		{
			_GroupIsBusyViewModel = new IsBusyViewModel(EventAggregator, "Any", false, ProcessGroup, true);

			SubscribeToGroupIsBusyViewModelPropertyChanged();
		}

		private void InitializeProcessCommands()
		{
			_ProcessCommands = new ProcessCommands(PerformProcess);

			SubscribeToProcessCommands();
		}

		private void InitializePublishers()
		{
			_IsBusyPub = new IsBusyPublisher(EventAggregator, Name, ProcessGroup);

			_ProcessStartTimePub = new ProcessStartTimePublisher(EventAggregator, Name, ProcessGroup);
		}

		private void ProcessCommand_Completed(object sender, EventArgs e)
		{
			// Completed is raised before busy is cleared, so handlers still see IsBusy as true.
			Completed?.Invoke(this, e);

			SetIsBusy(false);

			_ProcessStartTimePub.ClearValue();
		}

		private void ProcessCommand_SkipCommandExecuting(object sender, object e)
		{
			SkipStep();
		}

        private void _ProcessCommands_ContinueCommandExecuted(object sender, object e)
        {
            ContinueStep();
        }

        /// <summary>
        /// Resets the stop flag, the last exception and the last step, so a step stopped in the
        /// previous run does not block the new one.
        /// </summary>
        private void ProcessCommand_StartCommandExecuting(object sender, EventArgs e)
		{
			IsStopped = false;
			Exception = null;
			_Step = null;

			_ProcessStartTimePub.SetValue(DateTime.Now);

			SetIsBusy(true);
		}

		private void ProcessCommand_StopCommandExecuting(object sender, object e)
		{
			StopStep();
		}

		private void SkipStep()
		{
			// Flags the current step as skipped, then repeats the same down the chain of running
			// sub-processes.
			if(_Step != null)
			{
				_Step.IsSkipped = true;
			}

			if(_SubProcess != null)
			{
				_SubProcess.SkipStep();
			}
		}

        private void ContinueStep()
        {
            if (_Step != null)
            {
                _Step.IsContinued = true;
            }

            if (_SubProcess != null)
            {
                _SubProcess.ContinueStep();
            }
        }

        private void StopStep()
		{
			// The derived-class hook runs before any step is flagged, and IsStopped is set last.
			OnProcessStoppedByCommand();

			if(_Step != null)
			{
				_Step.IsStopped = true;
			}

			if(_SubProcess != null)
			{
				_SubProcess.StopStep();
			}

			IsStopped = true;
		}

		/// <summary>
		/// Empty hook for derived classes, called at the start of every Stop.
		/// </summary>
		protected virtual void OnProcessStoppedByCommand()
		{
		}

		private void SubscribeToGroupIsBusyViewModelPropertyChanged()
		{
			if(_GroupIsBusyViewModel == null)
			{
				return;
			}

			_GroupIsBusyViewModel.PropertyChanged += GroupIsBusyViewModel_PropertyChanged;
		}

		private void SubscribeToProcessCommands()
		{
			if(_ProcessCommands == null)
			{
				return;
			}

			_ProcessCommands.StopCommandExecuting += ProcessCommand_StopCommandExecuting;
			_ProcessCommands.SkipCommandExecuting += ProcessCommand_SkipCommandExecuting;
			_ProcessCommands.StartCommandExecuting += ProcessCommand_StartCommandExecuting;
            _ProcessCommands.ContinueCommandExecuted += _ProcessCommands_ContinueCommandExecuted;
            _ProcessCommands.Completed += ProcessCommand_Completed;
		}

		private void UnsubscribeFromGroupIsBusyViewModelPropertyChanged()
		{
			if(_GroupIsBusyViewModel == null)
			{
				return;
			}

			_GroupIsBusyViewModel.PropertyChanged -= GroupIsBusyViewModel_PropertyChanged;
		}

		private void UnsubscribeFromProcessCommands()
		{
			if(_ProcessCommands == null)
			{
				return;
			}

			_ProcessCommands.StopCommandExecuting -= ProcessCommand_StopCommandExecuting;
			_ProcessCommands.SkipCommandExecuting -= ProcessCommand_SkipCommandExecuting;
			_ProcessCommands.StartCommandExecuting -= ProcessCommand_StartCommandExecuting;
			_ProcessCommands.Completed -= ProcessCommand_Completed;
		}

		/// <summary>
		/// The finalizer only marks the object disposed; managed cleanup happens only through
		/// Dispose().
		/// </summary>
		~ProcessBase()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Second and later calls return immediately. The current step and any running
			// sub-process are disposed along with this object's publishers and commands.
			if(_Disposed)
			{
				return;
			}

			if(disposing)
			{
				_IsBusyPub?.Dispose();

				UnsubscribeFromGroupIsBusyViewModelPropertyChanged();

				_GroupIsBusyViewModel?.Dispose();

				UnsubscribeFromProcessCommands();

				_ProcessCommands?.Dispose();

				_ProcessStartTimePub?.Dispose();

				_Step?.Dispose();

				_SubProcess?.Dispose();
			}

			_Disposed = true;
		}

        #endregion Methods
    }
}
