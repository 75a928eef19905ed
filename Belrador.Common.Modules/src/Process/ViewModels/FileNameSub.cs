/*
 * Displays the file name published by a file-select process, updating FileName from
 * FileNameChangedEvent messages that match its process name and group filter.
 */
using Belrador.Common.Modules.ApplicationStatus.ViewModels.Base;
using Belrador.Common.Modules.Process.Events;
using Prism.Events;

namespace Belrador.Common.Modules.Process.ViewModels
{
	public sealed class FileNameSub : ProcessFilteredViewModelBase<FileNameChangedEvent, FileNameChangedEventArgs>
	{
		#region Fields

        private string _FileName;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Design-time constructor with no event aggregator; it only shows placeholder text.
        /// </summary>
        public FileNameSub()
			: base(null)
		{
			FileName = "Design Time";
		}

        public FileNameSub(IEventAggregator eventAggregator, string processName, bool useProcessName, string processGroup = null, bool useProcessGroup = false) : base(eventAggregator, processName, useProcessName, processGroup, useProcessGroup)
        {
            
        }

        #endregion Constructors

        #region Properties

        public string FileName
        {
            get
            {
                // A blank or null value shows the same "No File Loaded" text that the publishing
                // side uses.
                if (string.IsNullOrWhiteSpace(_FileName))
                {
                    return "No File Loaded";
                }

                return _FileName;
            }
            private set
            {
                SetProperty(ref _FileName, value);
            }
        }
        #endregion Properties

        #region Methods

        protected override void OnChangeCallBack(FileNameChangedEventArgs e)
		{
			// Messages from other processes or groups are ignored.
			if(GetDoesFilterMatch(e.Filter, e.ProcessGroup))
			{
                FileName = e.Value;
            }
		}
		#endregion Methods
	}
}
