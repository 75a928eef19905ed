/*
 * Writes a sampling diagnostic report to a file and folds any report already at that path into the
 * new one. CreateLog reads the existing file's lines through GetOldData into the data object's
 * OldData, deletes the file, then writes any exception text, the data's ToString report and an end
 * marker through ReportLogHelper. GetNewPath builds a per-channel, per-position file name from the
 * diagnostics directory and the current time, down to the minute.
 */
using Belrador.Logging;
using Norlanex.Infrastructure.Directories;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Norlanex.Modules.Sampling.Models.Diagnostics
{
    internal static class DiagnosticLogHelper
    {
        /// <summary>
        /// Errors from reading or deleting an existing file are logged and put at the top of the
        /// written list instead of being thrown, so the report is still written.
        /// </summary>
        internal static void CreateLog(SamplingDiagnosticData data, string path)
        {
            var list = new List<string>();
            try
            {
                if (File.Exists(path))
                {
                    // OldData is filled only while it is empty. When the same data object is
                    // logged again, its earlier old lines are kept, and the rewritten file is not
                    // read again. That file already holds those lines, so reading it would nest
                    // them a second time.
                    if (!data.OldData.Any())
                    {
                        data.OldData.AddRange(GetOldData(path));
                    }
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, ex, "");

                list.Add(ex.Message);
                list.Add(ex.StackTrace);
            }

            list.Add(data.ToString());
            list.Add("======================END OF REPORT========================");

            // An empty or whitespace path gets a fallback name built from the current time.
            // File.Exists returns false for such paths, so the read-and-delete step above is
            // skipped for them.
            if (string.IsNullOrWhiteSpace(path))
            {
                path = "PathIsNull " + DateTime.Now.ToString();
            }

            BelradorFP.Utils.ReportLogHelper.WriteLogToFile(path, list, true);
        }

        /// <summary>
        /// Returns every line of the file in order. If reading fails, it returns the lines read so
        /// far followed by a delimited error block, so the failure ends up inside the report's old
        /// data.
        /// </summary>
        private static IEnumerable<string> GetOldData(string path)
        {
            var list = new List<string>();
            try
            {
                using (var streamReader = new StreamReader(path))
                {
                    string line;
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        list.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Paths.Current.Logs, ex, "");

                list.Add("======GET OLD DATA ERRORS======");
                list.Add(ex.Message);
                list.Add(ex.StackTrace);
                list.Add("======END GET OLD DATA ERRORS======");

                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }

            return list;
        }

        internal static string GetNewPath(Channel channel, ChannelPosition position)
        {
            var now = DateTime.Now;

            // The directory string is prefixed with no separator added. Month, day, hour and
            // minute are not zero-padded, and seconds are left out. For example, month 3, day 4 at
            // 14:05 gives a name ending "Y.3.4.14.5.1900.SamplingLog", where Y is the year. Two
            // calls within the same minute return the same path.
            return string.Format("{0}CH{1}-POS{2} {3}.{4}.{5}.{6}.{7}.1900.SamplingLog",
                                 Paths.Current.Diagnostics,
                                 channel.GetDisplayName(),
                                 position.GetDisplayName(),
                                 now.Year,
                                 now.Month,
                                 now.Day,
                                 now.Hour,
                                 now.Minute);
        }
    }
}
