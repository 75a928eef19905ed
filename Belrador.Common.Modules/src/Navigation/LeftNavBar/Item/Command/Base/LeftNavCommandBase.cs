using System;
using System.Windows.Input;

using Prism.Events;

using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.Command.Base
{
    /// <summary>
    /// Command entry that can hide itself while its command cannot execute, on top of the
    /// parent-state hiding done in the base.
    /// </summary>
    public abstract class LeftNavCommandBase : LeftNavBarItemBase, ILeftNavCommandParameters
    {
        private bool _IsHiddenDueToCommandDisabled;
        private bool _Disposed;

        public LeftNavCommandBase(IEventAggregator eventAggregator, ILeftNavCommandParameters parameters) : base(eventAggregator, parameters)
        {
            // The command is watched only when HideOnCommandDisable is set; without it, CanExecute
            // changes never affect visibility.
            if (this.HideOnCommandDisable)
            {
                InitializeCommandMonitor();
            }
        }

        /// <summary>
        /// Intercept the change of visibility here and short circuit this so the stateChangeMachine and treeview do not know the change occured. Otherwise this might infinitely cycle
        /// </summary>
        protected override void OnIsVisibleChanged()
        {
            //Do not call base because the stateChangeMachine should not know we changed the visibility of the object Originally it was stepping into a Max collection size error
        }

        public ICommand Command
        {
            get
            {
                return this.Parameters.Command;
            }
        }

        public Object CommandParameter
        {
            get
            {
                return Parameters.CommandParameter;
            }
        }

        public bool HideOnCommandDisable
        {
            get
            {
                return this.Parameters.HideOnCommandDisable;
            }
        }

        protected new ILeftNavCommandParameters Parameters
        {
            get
            {
                return base.Parameters as ILeftNavCommandParameters;
            }
        }

        /// <summary>
        /// Short circuit the change of visibility here and override bool with false if hidden because the CommandCanExecuteChanged interceded with setting visibility to something disagreeable
        /// </summary>
        protected override void SetIsVisible(bool value)
        {
            // The command flag only forces the value to false; the base then applies its own
            // parent-state flag as well.
            bool visibilityBool = value;

            if (_IsHiddenDueToCommandDisabled)
            {
                visibilityBool = false;
            }

            base.SetIsVisible(visibilityBool);
        }

        void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            // CanExecute is asked with CommandParameter.
            if (this.Command.CanExecute(this.CommandParameter))
            {
                ShowButtonDueToCommandDisable();
            }
            else
            {
                HideButtonDueToCommandDisable();
            }
        }

        void HideButtonDueToCommandDisable()
        {
            // The flag is set before the early return, so a later SetIsVisible(true) from
            // elsewhere is still forced to false.
            _IsHiddenDueToCommandDisabled = true;

            if (IsVisible == false)
            {
                return;
            }

            SetIsVisible(false);
        }

        void InitializeCommandMonitor()
        {
            this.SubscribeToCommandCanExecuteChanged();

            // Checks the current state once, because CanExecuteChanged only reports later changes.
            // A null Command throws here.
            if (!this.Command.CanExecute(this.CommandParameter))
            {
                HideButtonDueToCommandDisable();
            }
        }

        void ShowButtonDueToCommandDisable()
        {
            // Clearing the flag lets SetIsVisible(true) pass; a parent-state hide in the base can
            // still keep the entry hidden.
            _IsHiddenDueToCommandDisabled = false;

            if (IsVisible == true)
            {
                return;
            }

            SetIsVisible(true);
        }

        void SubscribeToCommandCanExecuteChanged()
        {
            if (this.Command != null)
            {
                this.Command.CanExecuteChanged += this.Command_CanExecuteChanged;
            }
        }

        void UnsubscribeFromCommandCanExecuteChanged()
        {
            if (this.Command != null)
            {
                this.Command.CanExecuteChanged -= this.Command_CanExecuteChanged;
            }
        }

        /// <summary>
        /// Unsubscribing releases the command's reference to this item; _Disposed makes repeated
        /// Dispose calls do nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            if (disposing)
            {
                UnsubscribeFromCommandCanExecuteChanged();
            }

            base.Dispose(disposing);
            _Disposed = true;
        }
    }
}
