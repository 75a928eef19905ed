/*
 * Immutable record of one view's settings: its position among the method's views, method type,
 * view type, extension, navigation button header, template name, title and default flag. It
 * derives from BindableBase, but every property is get-only and set once in the constructor.
 */
using Prism.Mvvm;

namespace Belrador.Common.Modules.Method.ViewItem
{
    public sealed class MethodViewItemParameters<TMethodType, TViewType> : BindableBase, IMethodViewItemParameters<TMethodType, TViewType>
    {
        #region Constructor
        public MethodViewItemParameters(int index, TMethodType methodType, TViewType viewType, string extension, string navButtonHeader, string templateName, string viewTitle, bool isDefault = false)
        {
            Index = index;
            MethodType = methodType;
            ViewType = viewType;
            Extension = extension;
            NavButtonHeader = navButtonHeader;
            TemplateName = templateName;
            ViewTitle = viewTitle;
            IsDefault = isDefault;
        }
        #endregion //Constructor

        #region Public Interface Implementation
        public string Extension { get; }

        public TMethodType MethodType { get; }

        public string TemplateName { get; }

        public string ViewTitle { get; }

        public TViewType ViewType { get; }

        public string NavButtonHeader { get; }

        public bool IsDefault { get; }

        /// <summary>
        /// Zero-based position, assigned by MethodItemViewMapBase in the order views are added.
        /// </summary>
        public int Index { get; }
        #endregion //Public Interface Implementation
    }
}
