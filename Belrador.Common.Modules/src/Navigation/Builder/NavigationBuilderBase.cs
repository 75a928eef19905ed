/*
 * Fixes the order in which a derived builder assembles navigation: Build runs the seven abstract
 * steps in a set sequence and always ends with Finish, so each step may use whatever the earlier
 * steps produced.
 */
namespace Belrador.Common.Modules.Navigation.Builder
{
    public abstract class NavigationBuilderBase
    {
        /// <summary>
        /// Build is not virtual, so a subclass supplies only the steps and cannot change their
        /// order.
        /// </summary>
        public void Build()
        {
            BuildTopNavBarViewModel();
            BuildViewModelMap();
            BuildProcessMap();
            BuildLeftNavBarMap();
            BuildLeftNavBarViewModel();
            BuildTabControlViewModel();
            Finish();
        }
        protected abstract void BuildLeftNavBarMap();
        protected abstract void BuildLeftNavBarViewModel();
        protected abstract void BuildProcessMap();
        protected abstract void BuildTabControlViewModel();
        protected abstract void BuildTopNavBarViewModel();
        protected abstract void BuildViewModelMap();
        protected abstract void Finish();
    }
}
