/*
 * Binds the XML file handler to one fixed file and guarantees a payload once construction
 * finishes. If the file exists and is non-empty, it is loaded. If it is missing, empty, or fails
 * to load, the supplied default payload is installed and written out, and a failure of that write
 * throws out of the constructor. SaveFileCommand saves to the same file, gated by the derived
 * class's SaveFileCanExecute.
 */
using System;
using System.IO;
using System.Security;
using Belrador.MVVM.Commands;
using Belrador.Logging;

namespace Belrador.Common.Modules.FileHandler
{
	public abstract class BelradorXMLSingleFileHandler<TPayLoad> : BelradorXMLFileHandler<TPayLoad> where TPayLoad : class, new()
	{
		#region Public Constructor

		public BelradorXMLSingleFileHandler(TPayLoad defaultPayload, string fileExtension, string directoryPath, string fileName = "Default", string exceptionLogPath = @"C:\SmartLabs\Data\ErrorLogs\BelradorXMLFileHandlerErrorLog.txt")
			: base(exceptionLogPath)
		{
			if (string.IsNullOrWhiteSpace(fileExtension))
			{
				throw new ArgumentNullException("fileExtension cannot be null, empty, or white space");
			}

			if (string.IsNullOrWhiteSpace(directoryPath))
			{
				throw new ArgumentNullException("directoryPath cannot be null, empty, or white space");
			}

			if (string.IsNullOrWhiteSpace(fileName))
			{
				throw new ArgumentNullException("fileName cannot be null, empty, or white space");
			}

			if (defaultPayload == null)
			{
				throw new ArgumentNullException("defaultPayload cannot be null");
			}

			_FileExtension = fileExtension;
			_DirectoryPath = directoryPath;
			_FileName = fileName;
			// The parts are joined with no separator, so directoryPath must end with one; for
			// example "C:\Data\" + "Default" + ".xml" gives "C:\Data\Default.xml".
			_FilePath = $"{_DirectoryPath}{_FileName}.{_FileExtension}";

			SaveFileCommand = new BelradorCommand(SaveFileCommandExecute, SaveFileCanExecute, true);

			// Runs from the base constructor, so the derived overrides such as OnPayloadChanging
			// and OnPayloadLoaded execute before the derived constructor body.
			LoadInitialPayload(defaultPayload);
		}

		#endregion Public Constructor

		#region Private Fields

		private readonly string _DirectoryPath;
		private readonly string _FileExtension;
		private readonly string _FileName;
		private readonly string _FilePath;

		#endregion Private Fields

		//Private methods

		#region Private Methods

		private void SetDefaultPayloadAndSaveToFile(TPayLoad defaultPayload)
		{
			// The default becomes the payload before the save, so SavePayloadToFile has a non-null
			// payload to write.
			SetDefaultPayload(defaultPayload);

			// This exception propagates out of the constructor, so no handler instance is created.
			if (SaveFile() == false)
			{
				throw new Exception("PerformInitialLoad failed.  Could not save default payload");
			}
		}

		#endregion Private Methods

		//Protected methods

		#region Protected Methods

		protected abstract bool SaveFileCanExecute(object arg);

		#endregion Protected Methods

		//Load File Stuff

		#region Private Methods

		private void LoadInitialPayload(TPayLoad defaultPayload)
		{
			//Does File Exist at choosen path
			if (DoesFileExist(_FilePath))
			{
				//Load From File
				if (LoadFile() == false)
				{
					//Default and Save if Load fails
					SetDefaultPayloadAndSaveToFile(defaultPayload);
				}
			}
			//Doesn't Exist
			else
			{
				//Default and Save If File Doesn't Exist
				SetDefaultPayloadAndSaveToFile(defaultPayload);
			}
		}

		#endregion Private Methods

		//Command Registry Stuff

		#region Public Properties

		public BelradorCommand SaveFileCommand
		{
			get;
		}

		#endregion Public Properties

		#region Private Methods

		private void SaveFileCommandExecute(object arg)
		{
			// The bool result is discarded; a failed save is visible only through FileErrorMessage
			// and the log.
			SaveFile();
		}

		#endregion Private Methods

		#region Protected Methods

		/// <summary>
		/// Returns false without loading when another load or save is in progress.
		/// </summary>
		protected bool LoadFile()
		{
			//Do Load
			return GetPayloadFromFile(_FilePath);
		}

		protected bool SaveFile()
		{
			//Do Save
			return SavePayloadToFile(_FilePath);
		}

		#endregion Protected Methods
	}
}
