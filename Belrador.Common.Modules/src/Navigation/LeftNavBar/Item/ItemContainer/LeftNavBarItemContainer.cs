/*
 * Builds a left-nav container item from its parameters. Child items are created through each child
 * parameters object's own factory method and kept in Collection, sorted by Index. An optional
 * command is watched, and the item reacts whenever that command's CanExecute result changes. In
 * hide mode, a command that cannot execute hides the item, and the SetIsVisible override keeps it
 * hidden. Otherwise the item stays visible and IsEnabled reports the command state, with change
 * notices raised for bindings. Refresh and Dispose pass down to the children, and Dispose also
 * detaches the command handler.
 */
using Belrador.Common.Extensions;
using Belrador.Common.Modules.Navigation.LeftNavBar.Item.Base;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Belrador.Common.Modules.Navigation.LeftNavBar.Item.ItemContainer
{
    public sealed class LeftNavBarItemContainer : LeftNavBarItemBase, ILeftNavItemContainerParameters, ILeftNavHasChildren
    {
        #region Private Fields

        /// <summary>
        /// True while HideOnCommandDisable is set and the watched command cannot execute; while
        /// true, SetIsVisible turns every show request into false.
        /// </summary>
        private bool _IsHiddenDueToCommandDisabled;
        private bool _Disposed;

        #endregion

        #region Public Properties

        public List<LeftNavBarItemBase> Collection { get; private set; } = new List<LeftNavBarItemBase>();

        #endregion

        #region Constructors

        /// <summary>
        /// Each setup step runs only when the parameters ask for it: with no children, Collection
        /// stays empty, and with a null command no handler is attached and IsEnabled is always
        /// true.
        /// </summary>
        public LeftNavBarItemContainer(IEventAggregator eventAggregator, ILeftNavItemContainerParameters parameters) : base(eventAggregator, parameters)
        {
            if (HasChildren)
            {
                InitializeChildren();
            }

            if (CommandToMonitorForDisable != null)
            {
                InitializeCommandMonitor();
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnIsVisibleChanged()
        {
        }
        #endregion

        #region Public Methods

        public IEnumerable<ILeftNavBarItemParameters> Children => Parameters.Children;

        public ICommand CommandToMonitorForDisable => Parameters.CommandToMonitorForDisable;

        public bool HasChildren => Parameters.HasChildren;

        public bool HideOnCommandDisable => Parameters.HideOnCommandDisable;

        #endregion

        #region Private Properties

        /// <summary>
        /// An as cast: this is null if the base's parameters object does not implement the
        /// container interface, and the members above that read through it would then throw.
        /// </summary>
        private ILeftNavItemContainerParameters Parameters => base.Parameters as ILeftNavItemContainerParameters;

        #endregion

        #region Public Methods

        public override void Refresh()
        {
            base.Refresh();
            // Refreshes this item first, then each child, iterating over a copy so that a child
            // changing Collection during its Refresh does not break the loop.
            Collection.ToList().ForEach(q => q.Refresh());
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Makes the command hide win over other show requests: with the flag set,
        /// SetIsVisible(true) is passed on as false, while a false request always passes unchanged.
        /// </summary>
        protected override void SetIsVisible(bool value)
        {
            var newValue = value;
            if (_IsHiddenDueToCommandDisabled)
            {
                newValue = false;
            }
            base.SetIsVisible(newValue);
        }

        #endregion

        #region Private Methods

        private void AddChildren(IEnumerable<ILeftNavBarItemParameters> parameters)
        {
            var children = new List<LeftNavBarItemBase>();

            parameters.ToList().ForEach(childParameters =>
            {
                // Each child parameters object must also implement ILeftNavBarItemFactory;
                // otherwise the as cast gives null and this call throws.
                var child = (childParameters as ILeftNavBarItemFactory).CreateLeftNavBarItem(EventAggregator);
                children.Add(child);
            });

            // Display order comes from Index, not from input order: indexes 2, 0, 1 land in
            // Collection as 0, 1, 2, and equal indexes keep their input order because OrderBy is
            // stable.
            children.OrderBy(q => q.Index).ToList().ForEach(child =>
            {
                Collection.Add(child);
            });
        }

        private void Command_CanExecuteChanged(object sender, EventArgs e)
        {
            if (CommandToMonitorForDisable.CanExecute(null))
            {
                if (HideOnCommandDisable)
                {
                    ShowButtonDueToCommandDisable();
                }
                else
                {
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
            else
            {
                if (HideOnCommandDisable)
                {
                    HideButtonDueToCommandDisable();
                }
                else
                {
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns true when no command is watched, or in hide mode, where a disabled command is
        /// shown by hiding the item instead; only otherwise does it follow CanExecute(null).
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (CommandToMonitorForDisable == null)
                {
                    return true;
                }
                else if (HideOnCommandDisable)
                {
                    return true;
                }
                return CommandToMonitorForDisable.CanExecute(null);
            }
        }

        #endregion

        #region Private Methods

        private void HideButtonDueToCommandDisable()
        {
            // The flag is set even when the item is already hidden, so a later SetIsVisible(true)
            // from elsewhere is still turned into false.
            _IsHiddenDueToCommandDisabled = true;
            if (!IsVisible)
            {
                return;
            }
            else
            {
                SetIsVisible(false);
            }
        }

        private void InitializeChildren()
        {
            AddChildren(Children);
        }

        private void InitializeCommandMonitor()
        {
            // Subscribing comes before reading the current state, so any change after this point
            // reaches the handler; only a command that already cannot execute needs handling here.
            SubscribeToCommandCanExecuteChanged();

            if (!CommandToMonitorForDisable.CanExecute(null))
            {
                if (HideOnCommandDisable)
                {
                    HideButtonDueToCommandDisable();
                }
                else
                {
                    RaisePropertyChanged(nameof(IsEnabled));
                }
            }
        }

        private void ShowButtonDueToCommandDisable()
        {
            // The flag must be cleared first; if it were still set, the override would turn the
            // SetIsVisible(true) below into false.
            _IsHiddenDueToCommandDisabled = false;
            if (IsVisible)
            {
                return;
            }
            else
            {
                SetIsVisible(true);
            }
        }

        private void SubscribeToCommandCanExecuteChanged()
        {
            if (CommandToMonitorForDisable != null)
            {
                CommandToMonitorForDisable.CanExecuteChanged += Command_CanExecuteChanged;
            }
        }

        private void UnsubscribeFromCommandCanExecuteChanged()
        {
            if (CommandToMonitorForDisable != null)
            {
                CommandToMonitorForDisable.CanExecuteChanged -= Command_CanExecuteChanged;
            }
        }

        #endregion

        #region IDisposable Support

        protected override void Dispose(bool disposing)
        {
            if (_Disposed)
            {
                return;
            }

            if (disposing)
            {
                UnsubscribeFromCommandCanExecuteChanged();

                if (HasChildren && Collection != null && Collection.Any())
                {
                    Collection.ForEach(q =>
                    {
                        q.Dispose();
                    });
                }
            }

            base.Dispose(disposing);

            _Disposed = true;
        }
        #endregion
    }
}
