/*
 * Base for a per-method map from view type to view parameters. Subclasses call AddMapItem for each
 * view, and every entry gets the method type and extension passed to the constructor.
 */
using Belrador.Common.Modules.Map.Base;
using Belrador.Common.Modules.Method.ViewItem;

namespace Belrador.Common.Modules.Method.Maps
{
    public abstract class MethodItemViewMapBase<TMethodType, TViewType> : GenericMapBase<TViewType, IMethodViewItemParameters<TMethodType, TViewType>>
    {
        private readonly TMethodType _MethodType;
        private readonly string _Extension;
        /// <summary>
        /// Numbers views from 0 in the order AddMapItem is called.
        /// </summary>
        private int _Index = 0;

        #region Constructor
        public MethodItemViewMapBase(TMethodType methodType, string extension)
        {
            _MethodType = methodType;
            _Extension = extension;
        }
        #endregion //Constructor

        #region Methods
        protected void AddMapItem(
            TViewType viewType,
            string navButtonHeader,
            string viewTitle,
            bool isDefaultView = false)
        {
            // The template name is the view type's ToString plus "Template"; for example, a view
            // type printing as Chart gives ChartTemplate.
            string templateName = viewType.ToString() + "Template";
            IMethodViewItemParameters<TMethodType, TViewType> item = new MethodViewItemParameters<TMethodType, TViewType>(_Index++, _MethodType, viewType, _Extension, navButtonHeader, templateName, viewTitle, isDefaultView);
            AddMapItem(viewType, item);
        }
        #endregion //Methods
    }
}
