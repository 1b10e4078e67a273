using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Utils.ViewModelAttributes;
using _Enums = TormeVan.Maui.Features.UnloadOperations.Enums;


namespace TormeVan.Maui.Features.UnloadOperations.Models;

public class UnloadFormPageViewModelAttributes : BaseViewModelAttributes
{
    public ILoad? SelectedUnload { get; set; }
    public Enums.UnloadFormPageViewModelAction FormPageAction { get; set; }
    public UnloadFormPageViewModelAttributes(ILoad? selectedUnload, PageDataType pageDataType) : base(pageDataType)
    {
        SelectedUnload = selectedUnload;
        // The action is fixed here from the unload passed in: null means a new unload,
        // otherwise edit that one. Setting SelectedUnload later does not update FormPageAction.
        FormPageAction = SelectedUnload == null ? _Enums.UnloadFormPageViewModelAction.Add 
            : _Enums.UnloadFormPageViewModelAction.Edit;
    }
}
