/*
 * Arguments for the crop selection page: a page data type for the base and a read-only flag that
 * allows editing.
 */
using TormeVan.Maui.Utils.ViewModelAttributes;
using TormeVan.Common.Enums;

namespace Velmezo.SyvofenApp.Maui.Features.CropOperations.Models
{
    public class SelectCropPageViewModelAttributes(
        PageDataType pageDataType,
        bool allowEditing) : BaseViewModelAttributes(pageDataType)
    {
        public bool AllowEditing { get; } = allowEditing;
    }
}
