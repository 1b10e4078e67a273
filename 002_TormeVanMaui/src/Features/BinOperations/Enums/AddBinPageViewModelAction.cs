/*
 * Add or edit mode; implicit numbering makes Add 0 and Edit 1.
 */
namespace TormeVan.Maui.Features.BinOperations.Enums;

public enum AddBinPageViewModelAction
{
  Add,
  Edit
}
