/*
 * Carries what the bin form page needs: the PageDataType passed to the base, whether to add or
 * edit, and the bin to edit, which is null by default because adding needs none.
 */
using TormeVan.Maui.Features.BinOperations.Enums;
using TormeVan.Maui.Utils.ViewModelAttributes;
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.BinOperations.Models;

public class BinFormPageViewModelAttributes : BaseViewModelAttributes
{
    public AddBinPageViewModelAction Action;
    public Bin BinToEdit;

    public BinFormPageViewModelAttributes(PageDataType pageDataType, AddBinPageViewModelAction action,
        Bin binToEdit = null) : base(pageDataType)
    {
        Action = action;
        BinToEdit = binToEdit;
    }
}
