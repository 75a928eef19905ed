/*
 * Abstract XML file handler for view models; its constructor forwards only the exception log path
 * to BelradorXMLFileHandler, and it declares protected load and save command handlers for derived
 * classes.
 */
using Belrador.MVVM.ViewModels.Base;
using System.Collections.Generic;
using System.Security;

namespace Belrador.Common.Modules.FileHandler
{
	public abstract class BelradorXMLFileHandlerViewModel<TPayload> : BelradorXMLFileHandler<TPayload> where TPayload : class, new()
	{
		#region Public Constructor

		public BelradorXMLFileHandlerViewModel(string exceptionLogPath, IEnumerable<string> fileExtensions, string folderPath) : base(exceptionLogPath)
		{
		}

		#endregion Public Constructor

		#region Protected Methods

		protected void LoadFileCommandExecute(object param)
		{
		}

		#endregion Protected Methods

		#region Protected Methods

		protected void SaveFileCommandExecute(object param)
		{
		}

		#endregion Protected Methods
	}
}
