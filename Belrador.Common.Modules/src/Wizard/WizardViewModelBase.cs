/*
 * Base view model for a wizard that exposes a current index with its bounds, a visibility flag and
 * navigation commands, and wires the next command to a private handler in its constructor.
 */
using Belrador.MVVM.Commands;
using Belrador.MVVM.ViewModels.Base;
using System;

namespace Belrador.Common.Modules.Wizard
{
    public abstract class WizardViewModelBase : BelradorViewModelBase
    {
        #region Propeties

        public WizardViewModelBase()
        {
            // The get-only property can only be assigned here, so one command instance serves the
            // view model's whole lifetime.
            NextCommand = new BelradorCommand(NextCommandExecute);
        }

        private void NextCommandExecute(object obj)
        {
           
        }

        /// <summary>
        /// Private setters mean the index and its bounds can only change from inside this class.
        /// </summary>
        public int Index { get; private set; }
        public int MaxIndex { get; private set; }
        public bool ShowWizard { get; set; }
        public int MinIndex { get; private set; }

        public BelradorCommand NextCommand { get; }

        public BelradorCommand BackCommand { get; }

        public BelradorCommand CancelCommand { get; }

        public BelradorCommand FinishCommand { get; }

        #endregion Propeties
    }
}
