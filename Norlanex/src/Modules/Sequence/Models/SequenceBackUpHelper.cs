/*
 * Throttles saves of the sequence table. BackupSequenceTable may be called as often as wanted, but
 * it only calls SaveSequence once 60 seconds have passed since construction or the last save, and
 * then restarts the count.
 */
using Belrador.Common.Utils;
using Norlanex.Modules.Sequence.ViewModels;

namespace Norlanex.Modules.Sequence.Models
{
    internal sealed class SequenceBackUpHelper
    {
        private const double BACKUP_INTERVAL_SECONDS = 60.0;     //  60 seconds = 1 minute
        private readonly BelradorStopwatch _BackupStopwatch = new BelradorStopwatch();        
        private readonly SequenceViewModel _SequenceViewModel;

        internal SequenceBackUpHelper(SequenceViewModel sequenceViewModel)
        {
            _SequenceViewModel = sequenceViewModel;
            _BackupStopwatch.Start();
        }

        internal void BackupSequenceTable()
        {
            if (_BackupStopwatch.Elapsed.TotalSeconds < BACKUP_INTERVAL_SECONDS)
                return;

            _SequenceViewModel.SaveSequence();
            _BackupStopwatch.Restart();
        }
    }
}
