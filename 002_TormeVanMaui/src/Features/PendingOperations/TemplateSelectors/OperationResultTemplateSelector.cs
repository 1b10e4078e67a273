/*
 * Picks the display template for each pending-operation result by its runtime type, and for farm
 * and UEF operations also by an enum on the item. Whoever declares the selector sets the eleven
 * template properties. Any that are left unset stay null and are returned as null. Any type or
 * enum value that is not matched throws NotSupportedException instead of falling back to a default
 * template.
 */
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.TransferOperations;
using TormeVan.Farm.UefOperations;

namespace TormeVan.Maui.Features.PendingOperations.TemplateSelectors;

public class OperationResultTemplateSelector : DataTemplateSelector
{
    public DataTemplate CropOperationTemplate { get; set; }
    public DataTemplate FieldOperationTemplate { get; set; }
    public DataTemplate TruckOperationTemplate { get; set; }
    public DataTemplate BinOperationTemplate { get; set; }
    public DataTemplate FarmOperationTemplate { get; set; }
    public DataTemplate ClientOperationTemplate { get; set; }
    public DataTemplate OffsetOperationTemplate { get; set; }
    public DataTemplate UefAddTemplate { get; set; }
    public DataTemplate UefEditTemplate { get; set; }
    public DataTemplate UefDeleteTemplate { get; set; }
    public DataTemplate TransferOperationTemplate { get; set; }

    /// <summary>
    /// FarmOperation is matched on FarmObjectType and UefOperation on Action. TransferOperation is
    /// matched by type alone. The first matching type case wins.
    /// </summary>
    protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
    {
        switch (item)
        {
            case FarmOperation farmOperation:
                switch (farmOperation.FarmObjectType)
                {
                    case TormeVan.Farm.FarmObjects.FarmObjectType.Crop:
                        return CropOperationTemplate;

                    case TormeVan.Farm.FarmObjects.FarmObjectType.Field:
                        return FieldOperationTemplate;

                    case TormeVan.Farm.FarmObjects.FarmObjectType.Truck:
                        return TruckOperationTemplate;

                    case TormeVan.Farm.FarmObjects.FarmObjectType.Bin:
                        return BinOperationTemplate;

                    case TormeVan.Farm.FarmObjects.FarmObjectType.Farm:
                        return FarmOperationTemplate;

                    case TormeVan.Farm.FarmObjects.FarmObjectType.Client:
                        return ClientOperationTemplate;

                    case TormeVan.Farm.FarmObjects.FarmObjectType.Offset:
                        return OffsetOperationTemplate;

                    default:
                        throw new NotSupportedException($"{farmOperation.FarmObjectType} is not a valid operation for FarmOperation");
                }
            case UefOperation uefOperation:
                switch (uefOperation.Action)
                {
                    // Add and SetActive share the add template, so a set-active result renders
                    // exactly like an added one.
                    case SimpleAction.Add:
                    case SimpleAction.SetActive:
                        return UefAddTemplate;

                    case SimpleAction.Delete:
                        return UefDeleteTemplate;

                    case SimpleAction.Edit:
                        return UefEditTemplate;

                    default:
                        throw new NotSupportedException($"{uefOperation.Action} is not a valid action for UefOperation");
                }
            // Every TransferOperation gets the same template, and none of its members are read.
            case TransferOperation transferOperation:
                return TransferOperationTemplate;

            default:
                // A null item reaches this case too. Then item?.GetType().Name is null, and the
                // concatenation yields a message that starts with " is not a valid type".
                throw new NotSupportedException(item?.GetType().Name + " is not a valid type for Operation Result Template");
        }
    }
}
