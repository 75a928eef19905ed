/*
 * Implements a file-based watchdog: a 200 ms timer checks a two-line counter file once a minute,
 * at second 15. A 1 on the first line clears the count; otherwise the second line counts missed
 * checks, and at 3 or more a forced restart is started. UpdateFile always writes 0 on the first
 * line, so that line must become 1 again before the next check to avoid a miss.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows;

namespace MineRa
{
    public class MainWindowViewModel

    {
        private const string PATH = @"C:\SmartLabs\Data\1900\wd.txt";
        private Timer _Timer;
        private int _LastMinuteChecked;

        public MainWindowViewModel()
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;
            Initialize();
        }

        private void _Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Limits the work to one check per minute: a check at 10:07:15 stores 7, so later
            // ticks in that same second return here.
            if (_LastMinuteChecked == DateTime.Now.Minute) return;
            if (DateTime.Now.Second == 15)
            {
                var list = ReadFile();
                // An unparsable or wrong-length file skips the check without storing the minute,
                // so later ticks in second 15 retry it.
                if (list.Count != 2) return;
                if (list.First() == 1)
                {
                    UpdateFile(0);
                    _LastMinuteChecked = DateTime.Now.Minute;
                }
                else if (list[1] >= 3)
                {
                    ResetSystem();
                    list[1]++;
                    UpdateFile(list[1]);
                    _LastMinuteChecked = DateTime.Now.Minute;
                }
                else
                {
                    list[1]++;
                    UpdateFile(list[1]);
                    _LastMinuteChecked = DateTime.Now.Minute;
                }
            }
        }

        private void ResetSystem()
        {
            ProcessStartInfo pro = new ProcessStartInfo();
            pro.WindowStyle = ProcessWindowStyle.Hidden;
            pro.FileName = "cmd";
            pro.Arguments = "/C shutdown -f -r -t 5";
            Process.Start(pro);
        }

        public void UpdateFile(int numberOfResets)
        {
            using (StreamWriter writer = new StreamWriter(PATH,false))
            {
                writer.WriteLine(0);
                writer.WriteLine(numberOfResets);
            }
        }
        public List<int> ReadFile()
        {
            CreateFileIfMissing();
            var return_ = new List<int>();
            using (StreamReader sr = new StreamReader(PATH))
            {
                while (!sr.EndOfStream)
                {
                    int tmp = -1;
                    if (!int.TryParse(sr.ReadLine(), out tmp)) return new List<int>();
                    return_.Add(tmp);
                }
            }
            return return_;
        }
        private void CreateFileIfMissing()
        {
            if (!File.Exists(PATH))
            {
                using (StreamWriter sw = System.IO.File.CreateText(PATH))
                {
                    sw.WriteLine("0");
                    sw.WriteLine("0");
                }
            }
        }
        private void Initialize()
        {
            _Timer = new Timer(200);
            _Timer.Elapsed += _Timer_Elapsed;
            _Timer.Start();
            // An existing file is reset to zeros at startup; a missing one is created by the first
            // ReadFile.
            if (File.Exists(PATH))
            {
                UpdateFile(0);
            }
            _LastMinuteChecked = DateTime.Now.Minute;
        }
    }
}
