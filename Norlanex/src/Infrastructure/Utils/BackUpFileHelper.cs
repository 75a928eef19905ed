using Belrador.Logging;
using Norlanex.Infrastructure.Directories;
using System;
using System.IO;

namespace Norlanex.Infrastructure.Utils
{
    /// <summary>
    /// Tools to make a backup copy of a file and restore from a backup copy of a file
    /// </summary>
    internal sealed class BackUpFileHelper
    {
        /// <summary>
        /// Always the live file path with ".BackUp" appended, for example "config.xml" becomes
        /// "config.xml.BackUp".
        /// </summary>
        private readonly string _BackUpFilePath;

        private readonly string _CurrentFilePath;
        internal BackUpFileHelper(string filePath)
        {
            _CurrentFilePath = filePath;
            _BackUpFilePath = filePath + ".BackUp";
        }

        /// <summary>
        /// Attempts to make a backup copy.  Returns true if completed otherwise false.
        /// </summary>
        public bool BackUp()
        {
            // Locks on this instance, so a backup and a restore through the same helper never
            // overlap. Separate helpers for the same file do not share this lock.
            lock (this)

            {
                return TryMakeBackUpCopy();
            }
        }

        /// <summary>
        /// Returns true if the backup file exist
        /// </summary>
        public bool DoesBackUpExist => GetDoesBackUpFileExist();

        /// <summary>
        /// Attempts to restore the file from backup.  Returns true if completed otherwise false.
        /// </summary>
        public bool Restore()
        {
            lock (this)

            {
                return TryRestoreFromBackUp();
            }
        }

        private bool GetDoesBackUpFileExist()
        {
            if (!File.Exists(_BackUpFilePath)) { return false; }

            try
            {
                // An empty backup is treated as missing so a restore can never copy zero bytes
                // over the live file.
                if (new FileInfo(_BackUpFilePath).Length <= 0L)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false; callers only learn that the check
                // failed.
                DebugLog.WriteToLog(Paths.Current.Logs, ex);
            }

            return false;
        }

        private bool TryMakeBackUpCopy()
        {
            if (!File.Exists(_CurrentFilePath)) { return false; }

            try
            {
                // An empty live file is not copied, so a good backup is never overwritten by an
                // empty one.
                if (new FileInfo(_CurrentFilePath).Length <= 0L) { return false; }

                // Overwrites any earlier backup, so only the most recent copy is kept.
                File.Copy(_CurrentFilePath, _BackUpFilePath, true);

                return true;
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, ex);
            }

            return false;
        }

        private bool TryRestoreFromBackUp()
        {
            // Uses the same rule as DoesBackUpExist, so missing or empty backups are never
            // restored.
            if (!GetDoesBackUpFileExist()) { return false; }

            try
            {
                File.Copy(_BackUpFilePath, _CurrentFilePath, true);

                return true;
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, ex);
            }

            return false;
        }
    }
}
