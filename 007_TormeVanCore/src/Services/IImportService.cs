/*
 * Declares turning a stream into Field items together with their farm and client.
 */
using TormeVan.Core.Integrations.Csv;

namespace TormeVan.Core.Services
{
    public interface IImportService
    {
        IEnumerable<Field> GetFieldsWithFarmAndClient(Stream stream);
    }
}
