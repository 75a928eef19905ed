/*
 * Definition of one method view: its method type and file extension, order, nav button header,
 * title, template, and whether it is the default view.
 */
namespace Belrador.Common.Modules.Method.ViewItem
{
    public interface IMethodViewItemParameters<TMethodType, TViewType>
    {
        string Extension { get; }

        int Index { get; }

        bool IsDefault { get; }

        TMethodType MethodType { get; }

        string NavButtonHeader { get; }

        string TemplateName { get; }

        string ViewTitle { get; }

        TViewType ViewType { get; }
    }
}
