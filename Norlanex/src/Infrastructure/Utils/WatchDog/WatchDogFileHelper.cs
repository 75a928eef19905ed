/*
 * Rewrites a two-line file once a minute, when the clock reads second 45. The first line is always
 * "1", and the second is a fail count carried over from the file's last line. The first write
 * after construction uses "0" without reading the file, and this class copies the count without
 * ever changing it.
 */
using Belrador.Common.Utils;
using Belrador.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;


namespace Norlanex.Infrastructure.Utils.WatchDog
{
    internal sealed class WatchDogFileHelper
    {
        private const string PATH = @"C:\SmartLabs\Data\1900\wd.txt";

        private readonly BelradorStopwatch _SecondTimer = new BelradorStopwatch();
        private bool _IsFirstWrite = true;

        internal WatchDogFileHelper()
        {
            _SecondTimer.Start();
        }

        internal bool WriteToFile()
        {
            // The method is polled, and the one-second gap stops it from writing several times
            // during the same second 45.
            if (_SecondTimer.Elapsed.TotalSeconds < 1)
            {
                return false;
            }

            if (DateTime.Now.Second != 45)
            {
                return false;
            }

            _SecondTimer.Restart();

            try
            {
                var failCount = "0";

                if (!_IsFirstWrite)
                {
                    failCount = GetFailCounter();
                }

                if (_IsFirstWrite)
                {
                    _IsFirstWrite = false;
                }

                // A StreamWriter opened with only a path replaces the file's previous contents.
                using (var outputFile = new StreamWriter(PATH))
                {
                    outputFile.WriteLine("1");
                    outputFile.WriteLine($"{failCount}");
                }

                // Returns true only when a write happened; read and write errors are logged and
                // traced.
                return true;
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Directories.Paths.Current.Logs, ex);
                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }

            return false;
        }

        private string GetFailCounter()
        {
            var contents = ReadFromFile();

            // An empty or unreadable file, which ReadFromFile returns as an empty list, yields
            // "0".
            if (!contents.Any())
            {
                return "0";
            }

            return contents.Last();
        }

        private List<string> ReadFromFile()
        {
            var retVal = new List<string>();

            try
            {
                using (var sr = new StreamReader(PATH))
                {
                    string line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        retVal.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugLog.WriteToLog(Directories.Paths.Current.Logs, ex);
                Trace.WriteLine(ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }

            return retVal;
        }
    }
}
