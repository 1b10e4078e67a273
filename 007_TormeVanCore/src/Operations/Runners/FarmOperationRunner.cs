/*
 * Sends a farm operation to the handler registered for its object type, calls the handler method
 * that matches its operation type, and writes the farm info data file only when the handler
 * reports Success. The constructor builds a fixed map from object type to injected handler. All
 * handlers share the IFarmInfoOperations methods, so Run can reach any of them through that map.
 * An object type with no entry skips dispatch, keeps NoResult and is logged as a warning.
 */
using Common.Logging;
using Common.Tools;
using TormeVan.Common.Enums;
using TormeVan.Core.Master;
using TormeVan.Core.Operations.FarmInfoObject;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.Operations.Runners;

/// <summary>
/// FarmOperationRunner - class for implementation run of IFarmOperation.
/// </summary>
public class FarmOperationRunner : IFarmOperationRunner
{
    private readonly ILog _logger;
    /// <summary>
    /// Lookup table for Run; an object type with no key here is never dispatched, and the operation
    /// ends as NoResult.
    /// </summary>
    private readonly Dictionary<FarmObjectType, IFarmInfoOperations> _farmOperations;

    /// <summary>
    /// initializes Dictionary{FarmObjectType, IFarmInfoOperations} _farmOperations
    /// </summary>
    /// <param name="logProvider"></param>
    /// <param name="binOperations"></param>
    /// <param name="cropOperations"></param>
    /// <param name="clientOperations"></param>
    /// <param name="farmOperations"></param>
    /// <param name="fieldOperations"></param>
    /// <param name="truckOperations"></param>
    /// <param name="offsetOperations"></param>
    public FarmOperationRunner(ILogProvider logProvider, IBinOperations binOperations, ICropOperations cropOperations,
        IClientOperations clientOperations, IFarmOperations farmOperations, IFieldOperations fieldOperations, ITruckOperations truckOperations,
        IOffsetOperations offsetOperations)
    {
        _logger = logProvider.GetLogger<FarmOperationRunner>();
        // The collection initializer calls Add for each pair, so repeating a key would throw at
        // construction; each key maps to exactly one handler.
        _farmOperations = new()
            {
                { FarmObjectType.Bin, binOperations },
                { FarmObjectType.Crop, cropOperations },
                { FarmObjectType.Client, clientOperations },
                { FarmObjectType.FarmInfo, farmOperations },
                { FarmObjectType.Field, fieldOperations },
                { FarmObjectType.Truck, truckOperations },
                { FarmObjectType.Offset, offsetOperations },
            };
    }

    /// <summary>
    /// FarmOperationRunner
    /// </summary>
    /// <param name="operation"></param>
    /// <param name="dataManager"></param>
    /// <returns> Task PendingOperationResult </returns>
    public async Task<PendingOperationResult> Run(IFarmOperation operation, IDataManager dataManager)
    {
        // do not save data file if nothing has changed
        PendingOperationResult result = PendingOperationResult.NoResult;

        // The key check is the only guard, so an unmapped object type reaches the logging below
        // with NoResult instead of throwing KeyNotFoundException.
        if (_farmOperations.ContainsKey(operation.FarmObjectType))
        {
            // The operation type picks which handler method runs; the handler is chosen by object
            // type, so for example Field plus Remove calls the field handler's Remove.
            switch (operation.OperationType)
            {
                case FarmOperationType.Edit:
                    result = _farmOperations[operation.FarmObjectType].Edit(operation, dataManager);
                    break;
                case FarmOperationType.Add:
                    result = _farmOperations[operation.FarmObjectType].Add(operation, dataManager);
                    break;
                case FarmOperationType.Remove:
                    result = _farmOperations[operation.FarmObjectType].Remove(operation, dataManager);
                    break;
                case FarmOperationType.Select:
                    result = _farmOperations[operation.FarmObjectType].Select(operation, dataManager);
                    break;
                case FarmOperationType.Clear:
                    result = _farmOperations[operation.FarmObjectType].Clear(operation, dataManager);
                    break;
                case FarmOperationType.UpdateId:
                    result = _farmOperations[operation.FarmObjectType].UpdateId(operation, dataManager);
                    break;
                case FarmOperationType.AssignNewId:
                    result = _farmOperations[operation.FarmObjectType].AssignNewId(operation, dataManager);
                    break;
                // An operation type without a case gives NotImplemented, which differs from the
                // NoResult left by an unmapped object type.
                default:
                    result = PendingOperationResult.NotImplemented;
                    break;
            }
        }

        // Only Success persists; every other result skips the save and is logged as a warning, so
        // a failed or empty operation leaves the data file untouched.
        if (result == PendingOperationResult.Success)
        {
            // Writes the whole in-memory FarmInfo that the handler just changed; the save is
            // awaited before the info log, so if it throws, the exception propagates and nothing
            // is logged.
            await dataManager.DataFileIO.SaveDataFile(MasterDataFile.FarmInfo, dataManager.FarmInfo);
            _logger.Info($"Opeartion Result: {result}");
        }
        else
        {
            _logger.Warn($"Opeartion Result: {result}");
        }

        return result;
    }
}
