/*
 * Bundles what a field selection page opens with: the page data type for the base class, whether
 * editing is allowed, which is off unless requested, and an optionally preselected field.
 */
using TormeVan.Common.Enums;
using TormeVan.Maui.Utils.ViewModelAttributes;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.TruckOperations.Models
{
    public class SelectFieldPageViewModelAttributes : BaseViewModelAttributes
    {
        public bool AllowEditing { get; }
        public Field? SelectedField { get; }

        public SelectFieldPageViewModelAttributes(PageDataType pageDataType,
                                                  bool allowEditing = false,
                                                  Field? selectedField = null) : base(pageDataType)
        {
            SelectedField = selectedField;
            AllowEditing = allowEditing;
        }
    }
}
