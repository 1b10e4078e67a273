/*
 * Carries what a client form page opens with: the page data type for the base class, the form
 * action and, optionally, the client to edit.
 */
using TormeVan.Maui.Features.FieldOperations.Enums;
using TormeVan.Common.Enums;
using TormeVan.Maui.Utils.ViewModelAttributes;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.TruckOperations.Models
{
    public class ClientFormPageViewModelAttributes : BaseViewModelAttributes
    {
        public readonly FieldOperationFormPageViewModelAction Action;
        /// <summary>
        /// Stays null unless the caller passes a client.
        /// </summary>
        public readonly Client? ClientToEdit;

        public ClientFormPageViewModelAttributes(PageDataType pageDataType,
            FieldOperationFormPageViewModelAction action, Client? clientToEdit = null)
            : base(pageDataType)
        {
            Action = action;
            ClientToEdit = clientToEdit;
        }
    }
}
