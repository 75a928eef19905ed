using System;
using System.Collections.Generic;
using Belrador.Common.Utils;
using Norlanex.Infrastructure.Enums;
using Norlanex.Infrastructure.Extensions;
using Norlanex.Models.Core.Base;
using Norlanex.Modules.LeakTest.Models;

namespace Norlanex.Modules.LeakTest.Process.Steps
{
    internal sealed partial class WaitAndRecordPressure : LeakTestStepBase
    {
        private readonly Dictionary<ChannelPosition, LeakTestItem> _CommonLeakTestValuesByPosition = new Dictionary<ChannelPosition, LeakTestItem>();
        private readonly Dictionary<ChannelPosition, int> _LastIdUsedByPosition = new Dictionary<ChannelPosition, int>();
        private readonly BelradorStopwatch _LeakTestDurationTimer = new BelradorStopwatch();

        internal WaitAndRecordPressure(CoreChannelBase core, LeakTestParameters parameters)
            : base(core, parameters)
        {
            IsTimeOutEnabled = false;
            InitializeLeakTestPositionDictionaries();
        }

        protected override bool Start()
        {
            ClearStatusAndError();
            // The duration is measured from Start, not from when the step was created.
            _LeakTestDurationTimer.Restart();
            return true;
        }

        protected override void Tick()
        {
            ClearExpiredStepError();

            RecordLeakTestPressures();

            if (_LeakTestDurationTimer.Elapsed.TotalMinutes < Parameters.LeakTestDurationMins)
            {
                SetStatus($@"Leak test running. {_LeakTestDurationTimer.Elapsed.TotalMinutes:N1} min elapsed. Test duration is ({Parameters.LeakTestDurationMins}) min");
            }
            else
            {
                // Items are stored once, at the end of the run, before the timer stops; a run that
                // stops earlier stores nothing here.
                StoreLeakTestItems();
                StopTimer();
            }
        }

        protected override void OnErrorThrown(Exception ex)
        {
            base.OnErrorThrown(ex);
            SetStatus(ex.Message);
        }

        private void InitializeLeakTestPositionDictionaries()
        {
        }

        private void RecordLeakTestPressures()
        {
        }
    }
}
