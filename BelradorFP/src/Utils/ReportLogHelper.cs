using System.Collections.Generic;
using Belrador.Logging;

namespace BelradorFP.Utils
{
    public static class ReportLogHelper
    {
        /// <summary>
        /// Writes the lines to the file, adding to it or replacing it.
        /// </summary>
        public static bool WriteLogToFile(string path, List<string> lines, bool append)
        {
            return LogWriter.WriteToFile(path, lines, append, false);
        }
    }
}
