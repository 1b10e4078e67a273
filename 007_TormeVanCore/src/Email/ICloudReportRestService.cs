/*
 * Asynchronously sends a transaction export container and returns a bool result.
 */
using System.Threading.Tasks;
using TormeVan.Core.PendingOperationManagement;


namespace TormeVan.Core.Email
{
    public interface ICloudReportRestService
    {
        Task<bool> Send(TransactionExportContainer transactionExportContainer);
    }
}
