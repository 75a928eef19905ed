/*
 * Base class that loads and saves one TPayload as XML through BelradorXMLSerializer. The current
 * payload is kept behind a lock. Failures are reported through ExceptionLogger, FileErrorMessage
 * and Trace, and a false return, rather than by throwing. Derived classes call GetPayloadFromFile
 * and SavePayloadToFile and receive callbacks: OnPayloadChanging and OnPayloadChanged when the
 * payload reference changes, OnPayloadLoaded after a successful read, and OnPayloadSaved after a
 * successful write. A _Working flag makes a load or save that begins while another is running
 * return false at once instead of waiting.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Belrador.Logging;
using System.Diagnostics;
using Belrador.Common.Modules.Serialization;
using Prism.Mvvm;

namespace Belrador.Common.Modules.FileHandler
{
	public abstract class BelradorXMLFileHandler<TPayload> : BindableBase, IFileHandler where TPayload : class, new()
	{
		#region Public Constructor

		public BelradorXMLFileHandler(string exceptionLogPath = @"C:\SmartLabs\Data\ErrorLogs\BelradorXMLFileHandlerErrorLog.txt")
		{
			if (string.IsNullOrWhiteSpace(exceptionLogPath))
			{
				throw new ArgumentException("exceptionLogPath cannot be null, empty, or whitespace");
			}

			ExceptionLogPath = exceptionLogPath;
		}

		#endregion Public Constructor

		#region Private Fields

		/// <summary>
		/// One serializer per handler instance, used by both load and save.
		/// </summary>
		private readonly ISerializer<TPayload> _Serializer = new BelradorXMLSerializer<TPayload>();

		private object _PayloadLock = new object();

		private TPayload _Payload;

		/// <summary>
		/// Set at the start of a load or save and cleared on every exit path; it is a plain bool,
		/// not a lock.
		/// </summary>
		private bool _Working;

		#endregion Private Fields

		#region Public Properties

		public string ExceptionLogPath
		{
			get;
		}

		public string FileErrorMessage
		{
			get; private set;
		}

		public bool IsPayloadLoaded
		{
			get; private set;
		}

		/// <summary>
		/// Returns false for a missing file, a zero-length file, or any exception from File.Exists
		/// or FileInfo, which is logged instead of thrown.
		/// </summary>
		protected bool DoesFileExist(string filePath)
		{
			try
			{
				if (File.Exists(filePath) == false)
				{
					return false;
				}

				FileInfo file = new FileInfo(filePath);
				if (file.Length <= 0)
				{
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				string path = filePath;

				// Substitutes readable text so the log entry is not blank.
				if (string.IsNullOrWhiteSpace(filePath))
				{
					path = "File Path is null or empty";
				}

				ExceptionLogger.WriteToFile($"DoesFileExist: File Path is {path}", ex, ExceptionLogPath);
			}

			return false;
		}

		/// <summary>
		/// Goes through the Payload setter, so the change callbacks fire exactly as for a loaded
		/// payload.
		/// </summary>
		protected void SetDefaultPayload(TPayload payload)
		{
			Payload = payload;
		}

		public TPayload Payload
		{
			get
			{
				lock (_PayloadLock)
				{
					return _Payload;
				}
			}

			private set
			{
				lock (_PayloadLock)
				{
					bool wasChanged = false;

					// Reference comparison, because TPayload is constrained to class; assigning
					// the same instance again raises no callbacks.
					if (_Payload != value)
					{
						wasChanged = true;

						// Runs inside the lock before the field changes, so the override sees both
						// the old and new instances; other threads reading Payload wait until the
						// callbacks return.
						OnPayloadChanging(_Payload, value);
					}

					_Payload = value;

					if (wasChanged)
					{
						OnPayloadChanged();
					}
				}
			}
		}

		#endregion Public Properties

		#region Protected Methods

		protected abstract void OnPayloadSaved();

		protected abstract void OnPayloadChanged();

		protected abstract void OnPayloadChanging(TPayload oldPayload, TPayload newPayload);

		protected abstract void OnPayloadLoaded();

		protected bool GetPayloadFromFile(string filePath)
		{
			//This method (specifically, the serializer) happens to ALSO use a shared resource lock (inside the serializer).
			//This prevents worker threads from trying to use shared resources at the same time

			//This will prevent multiple file read/write events from queuing up.
			if (_Working)
			{
				return false;
			}

			_Working = true;

			if (string.IsNullOrWhiteSpace(filePath))
			{
				FileErrorMessage = $"GetPayloadFromFile: filePath cannot be null or empty.  Payload Type is {typeof(TPayload).Name}";
				ExceptionLogger.WriteToFile(FileErrorMessage, ExceptionLogPath, blockConsoleErrorTextBox: true);
				_Working = false;
				return false;
			}

			//Load From File
			if (File.Exists(filePath) == false)
			{
				FileErrorMessage = $"GetPayloadFromFile: file path {filePath} does not exist";
				ExceptionLogger.WriteToFile(FileErrorMessage, ExceptionLogPath, blockConsoleErrorTextBox: true);
				_Working = false;
				return false;
			}

			try
			{
				var result = _Serializer.Deserialize(filePath);

				if (!result.WasSuccessful)
				{
					// Turns a failed result into an exception so it follows the same
					// log-and-return-false path as a thrown one.
					throw new Exception($"Deserialization Failed. Error: {result.ErrorMessage}");
				}

				//Set the payload
				Payload = result.DeserializedPayload;

				// Payload has already been replaced here, so if OnPayloadLoaded throws, the method
				// returns false with the new payload in place and IsPayloadLoaded unchanged.
				OnPayloadLoaded();

				IsPayloadLoaded = true;

				return true;
			}
			catch (Exception ex)
			{
				FileErrorMessage = $"GetPayloadFromFile, filePath: {filePath} Error: {ex.Message}";
				ExceptionLogger.WriteToFile($"GetPayloadFromFile: File Path is {filePath}", ex, ExceptionLogPath);
				Trace.WriteLine(FileErrorMessage);
				Trace.WriteLine(ex.StackTrace);

				return false;
			}
			finally
			{
				_Working = false;
			}
		}

		protected bool SavePayloadToFile(string filePath)
		{
			if (_Working)
			{
				return false;
			}

			_Working = true;

			if (string.IsNullOrWhiteSpace(filePath))
			{
				FileErrorMessage = $"SavePayloadToFile: filePath cannot be null or empty.  Payload Type is {typeof(TPayload).Name}";
				ExceptionLogger.WriteToFile(FileErrorMessage, ExceptionLogPath, blockConsoleErrorTextBox: true);
				_Working = false;
				return false;
			}

			// A null payload is refused rather than written as an empty document.
			if (Payload == null)
			{
				FileErrorMessage = $"SavePayloadToFile: Could not save to file, payload is null.  Save file path is {filePath}";
				ExceptionLogger.WriteToFile(FileErrorMessage, ExceptionLogPath, blockConsoleErrorTextBox: true);
				_Working = false;
				return false;
			}

			// Save to file
			try
			{
				var result = _Serializer.Serialize(filePath, Payload);

				if (!result.WasSuccessful)
				{
					throw new Exception($"Serialization Failed.  Was StreamWriter: {result.WasStreamWriterError}, Was Xml Serializer: {result.WasXmlSerializerError}, Error: {result.ErrorMessage}");
				}

				// Called only after the serializer reports success.
				OnPayloadSaved();

				return true;
			}
			catch (Exception ex)
			{
				ExceptionLogger.WriteToFile($"SavePayloadToFile: File Path is {filePath}", ex, ExceptionLogPath);
				FileErrorMessage = $"SavePayloadToFile: {filePath} Error: {ex.Message}";
				Trace.WriteLine(FileErrorMessage);
				Trace.WriteLine(ex.StackTrace);
				return false;
			}
			finally
			{
				_Working = false;
			}
		}

		#endregion Protected Methods
	}
}
