/*
 * Declares conversions between controller-side data and cloud sync containers in both directions,
 * plus conversions of stored parameters. The two container-producing methods return nullable
 * results, so callers must handle null. The three methods that take a FarmDataSyncContainer each
 * return a sequence, either of pending operations or of archive containers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TormeVan.Cloud.Models;
using TormeVan.Cloud.Responses;
using TormeVan.Farm.PendingOperations;
namespace TormeVan.Cloud.Services;

public interface ITransformerService
{
    public void InitializeTransformationService();
    public void InitializeTransformationParametersService();

    /// <summary>
    /// Omitting lastSyncDate passes default(DateTime), which equals DateTime.MinValue.
    /// </summary>
    Task<DataSyncContainer?> TransformControllerDataToCloudDataSyncContainer(ChecksumResponse cloudChecksums, DateTime lastSyncDate = default);
    ParameterSyncContainer? TransformControllerDataToCloudParameterSyncContainer();

    IEnumerable<IPendingOperation> TransformFarmDataFromCloudToPendingOperations(FarmDataSyncContainer farmDataSyncContainer);
    IEnumerable<ArchivePendingOperationsContainer> TransformArchivedCloudTransactionsToArchivePendingOperationsContainer(FarmDataSyncContainer farmDataSyncContainer);
    IEnumerable<IPendingOperation> TransformMergeCloudFarmObjectsToPendingOperations(FarmDataSyncContainer farmDataSyncContainer);

    /// <summary>
    /// Two StoredParameter types meet here: the unqualified one resolves through this file's usings
    /// or namespace, while the qualified one comes from TormeVan.Parameters.StoredParameters.
    /// </summary>
    IEnumerable<StoredParameter> ToCloudStoredParameters(IList<TormeVan.Parameters.StoredParameters.StoredParameter> storedParameters);
    /// <summary>
    /// Maps the opposite way to ToCloudStoredParameters, producing the fully qualified type as an
    /// IList.
    /// </summary>
    IList<TormeVan.Parameters.StoredParameters.StoredParameter> ToStoredParametersFromJson(IEnumerable<StoredParameter> cloudStoredParameters);
    void TransformStoredParametersFromCloudToJsonFile(ParameterSyncContainer parameterSyncContainer);
}
