/*
 * Turns a non-empty set of button parameters into button objects, keeps them sorted by Index in
 * Collection, and hands every button the whole group. Refresh forwards to each button.
 * SelectDefaultSelectedButton selects the first button flagged as default, or the first one by
 * Index when none is flagged.
 */
using Belrador.Common.Modules.Navigation.TopNavBar.Button;
using Belrador.MVVM.Models;
using Belrador.MVVM.Models.Base;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belrador.Common.Modules.Navigation.TopNavBar.ViewModels
{
    public abstract class TopNavBarViewModelBase<TView> : EventAggregatorBindableBase, IRefreshable
    {
        public List<TopNavButton<TView>> Collection { get; } = new List<TopNavButton<TView>>();

        public TopNavBarViewModelBase(IEventAggregator eventAggregator, IEnumerable<ITopNavButtonParameters<TView>> buttonParameters) : base(eventAggregator)
        {
            AddTopNavBarButtons(buttonParameters);
        }

        private void AddTopNavBarButtons(IEnumerable<ITopNavButtonParameters<TView>> buttonParameters)
        {
            // A null or empty set throws, so Collection always has at least one button after
            // construction.
            if (buttonParameters == null) throw new ArgumentNullException("buttons", "Top nav bar map button parameters cannot be null");
            if (!buttonParameters.Any()) throw new ArgumentException("Top nav bar map button parameters cannot be empty", "buttons");

            var buttonList = new List<TopNavButton<TView>>();

            buttonParameters.ToList().ForEach(q => buttonList.Add(new TopNavButton<TView>(EventAggregator, q)));

            // OrderBy is stable, so buttons with the same Index keep their input order. For
            // example, indices 2, 0, 1 become 0, 1, 2.
            buttonList.OrderBy(q => q.Index).ToList().ForEach(q => Collection.Add(q));

            // Each button receives buttonList, which is in input order but holds the same
            // instances as Collection.
            Collection.ForEach(q => q.SetButtonGroup(buttonList));
        }

        public void Refresh()
        {
            Collection.ForEach(q => q.Refresh());
        }

        public void SelectDefaultSelectedButton()
        {
            var defaultSelected = Collection.FirstOrDefault(q => q.IsSelectedByDefault);
            defaultSelected = defaultSelected ?? Collection.FirstOrDefault();
            // Guards an empty Collection, so the method never throws.
            if (defaultSelected == null) return;
            defaultSelected.IsSelected = true;
        }
    }

}
