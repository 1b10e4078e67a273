/*
 * Add or edit mode; declaration order gives Add 0 and Edit 1.
 */
namespace TormeVan.Maui.Features.CropOperations.Enums;

public enum CropFormPageAction
{
	Add,
	Edit
}
