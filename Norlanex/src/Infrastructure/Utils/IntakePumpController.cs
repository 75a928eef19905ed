/*
 * Switches the intake pump on or off to match the sequence, at most once every five seconds.
 * Control is meant to be called repeatedly: it returns early until the interval has passed, and it
 * leaves the pump alone while pump diagnostics are enabled.
 */
using Norlanex.Infrastructure.Extensions;
using Norlanex.Infrastructure.Models;
using Norlanex.Modules.Sequence.ViewModels;
using Belrador.Common.Utils;
using System.Linq;


namespace Norlanex.Infrastructure.Utils
{
    internal sealed class IntakePumpController
    {
        private const double CHECK_INTERVAL_SECS = 5d;

        private readonly BelradorStopwatch _CheckTimer = new BelradorStopwatch();
        private readonly IntakePump _IntakePump;
        private readonly SequenceViewModel _SequenceViewModel;

        internal IntakePumpController(IntakePump intakePump, SequenceViewModel sequenceViewModel)
        {
            _IntakePump = intakePump;
            _SequenceViewModel = sequenceViewModel;

            _CheckTimer.Restart();
        }

        internal void Control()
        {
            if (_CheckTimer.Elapsed.TotalSeconds < CHECK_INTERVAL_SECS)
            {
                return;
            }

            // The timer restarts before the diagnostics check, so a check skipped for diagnostics
            // still waits a full interval.
            _CheckTimer.Restart();

            if (_IntakePump.IsDiagnosticsEnabled)
            {
                return;
            }

            // One item that needs the pump is enough to turn it on; an empty collection turns it
            // off.
            if (_SequenceViewModel.Collection.Any(q => q.RequiresIntakePump()))
            {
                _IntakePump.TurnOn();
                return;
            }

            _IntakePump.TurnOff();
        }
    }
}
