/*
 * Copies a file to a backup path beside it and copies it back on request. The backup path is the
 * original path with an extension suffix appended, and it is rebuilt from the two fields on every
 * call. Both directions refuse to copy when the source is missing or empty, overwrite the
 * destination, log exceptions to a fixed error file, and report the outcome as a bool. The public
 * calls take a lock on the instance, so a backup and a restore on the same object never
 * interleave.
 */
using Belrador.Logging;
using System;
using System.IO;

namespace Belrador.MVVM.Utils.FileBackUp
{
    public sealed class FileBackUpHelper
    {
        private const string ERROR_LOG_PATH = @"C:\ZennoNor\Data\ErrorLogs\FileBackUpHelperErrorLog.txt";

        #region Private Field(s)

        private string _BackUpFileExtension;

        private string _FileToBackUpPath;

        #endregion Private Field(s)

        #region Public Constructor(s)

        /// <summary>
        /// The extension is appended to the whole path with no dot inserted. For example,
        /// "data.xml" with the default gives "data.xml.BackUp". A null or whitespace extension
        /// falls back to ".BackUp".
        /// </summary>
        public FileBackUpHelper(string pathOfFileToBackUp, string backUpFileExtension = ".BackUp")
        {
            _FileToBackUpPath = pathOfFileToBackUp;
            SetBackUpFileExtension(backUpFileExtension);
        }

        #endregion Public Constructor(s)

        #region Public Method(s)

        public bool BackUp()
        {
            // The lock only excludes other calls on this same instance. Two helpers built for the
            // same path do not block each other.
            lock(this)
            {
                return TryMakeBackUpCopy();
            }
        }

        public bool Restore()
        {
            lock (this)
            {
                return TryRestoreFromBackUp();
            }
        }

        #endregion Public Method(s)

        #region Private Method(s)

        private void SetBackUpFileExtension(string backUpFileExtension)
        {
            if (string.IsNullOrWhiteSpace(backUpFileExtension))
            {
                _BackUpFileExtension = ".BackUp";
                return;
            }

            _BackUpFileExtension = backUpFileExtension;
        }

        private string GetBackUpFilePath()
        {
            return $@"{_FileToBackUpPath}{_BackUpFileExtension}";
        }

        private bool TryMakeBackUpCopy()
        {
            if (!File.Exists(_FileToBackUpPath))
            {
                return false;
            }

            try
            {
                //don't backup file if the file is empty
                FileInfo info = new FileInfo(_FileToBackUpPath);
                // An empty source returns false before copying, so an existing backup is never
                // replaced by an empty file.
                if (info.Length <= 0)
                {
                    return false;
                }

                // Overwrite is true, so each successful backup replaces the previous one.
                File.Copy(_FileToBackUpPath, GetBackUpFilePath(), true);
                
                return true;
            }
            catch(Exception exception)
            {
                // IO and access exceptions end up here. They are logged, and the method then falls
                // through to return false.
                ExceptionLogger.WriteToFile($"TryMakeBackUpCopy: File Path is {_FileToBackUpPath}. " +
                    $"Back Up File Path is {GetBackUpFilePath()}", exception, ERROR_LOG_PATH);
            }

            return false;
        }

        private bool TryRestoreFromBackUp()
        {
            if (!File.Exists(GetBackUpFilePath()))
            {
                return false;
            }

            try
            {
                //don't restore file if the file is empty
                FileInfo info = new FileInfo(GetBackUpFilePath());
                // An empty backup is never restored, so the current file is kept as it is.
                if (info.Length <= 0)
                {
                    return false;
                }

                // Overwrites the current file with the backup contents.
                File.Copy(GetBackUpFilePath(), _FileToBackUpPath, true);
                return true;
            }
            catch (Exception exception)
            {
                ExceptionLogger.WriteToFile($"TryMakeBackUpCopy: File Path is {_FileToBackUpPath}. " +
                    $"Back Up File Path is {GetBackUpFilePath()}", exception, ERROR_LOG_PATH);
            }

            return false;
        }

        #endregion Private Method(s)
    }
}
