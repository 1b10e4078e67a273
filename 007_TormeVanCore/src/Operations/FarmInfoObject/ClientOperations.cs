
using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;

using Common.Logging;
using Common.Tools;

using System;
using System.Linq;

namespace TormeVan.Core.Operations.FarmInfoObject;

/// <summary>
/// Perform operations (add, edit, remove) on the farm's Client list.
/// </summary>
public class ClientOperations : IClientOperations
{
    private ILog _logger;

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ClientOperations"/> class.
    /// </summary>
    public ClientOperations(ILogProvider logProvider)
    {
        _logger = logProvider.GetLogger<ClientOperations>();
    }

    #endregion


    #region IClientOperations

    /// <summary>
    /// Add a new object to the farm info.
    /// </summary>
    /// <param name="addOperation">The operation with the object to add.</param>
    /// <param name="dataManager">The object's data manager.</param>
    /// <returns></returns>
    public PendingOperationResult Add(IFarmOperation addOperation, IDataManager dataManager)
    {
        PendingOperationResult result = PendingOperationResult.Undefined;
        Client client = addOperation.Client;

        _logger.Info($"Adding New Client: [{client.Name} ({client.Id})]");

        // Unlike the other operations, this dereferences FarmInfo and Clients without null checks,
        // so both must exist. An Id already in the list yields AlreadyExists, and nothing is
        // added.
        var exists = dataManager.FarmInfo.Clients.Any(c => c.Id == client.Id);
        if (exists)
        {
            result = PendingOperationResult.AlreadyExists;
        }
        else
        {
            dataManager.FarmInfo.Clients.Add(client);
            result = PendingOperationResult.Completed;
        }

        return result;
    }// end:  Add(...)


    public PendingOperationResult Clear(IFarmOperation clearOperation, IDataManager dataManager)
    {
        return PendingOperationResult.UnsupportedOperation;
    }// end:  Clear(...)


    /// <summary>
    /// Update details of an existing object in the farm info with a new Id.
    /// </summary>
    /// <param name="updateIdOperation">The information to edit.</param>
    /// <param name="dataManager">The object's data manager.</param>
    /// <returns></returns>
    public PendingOperationResult UpdateId(IFarmOperation updateIdOperation, IDataManager dataManager)
    {
        PendingOperationResult result = PendingOperationResult.Undefined;
        Client client = updateIdOperation.Client;

        _logger.Info($"Editing Client Id: [{client.Name} ({updateIdOperation.Id}) => ({client.Id})]");

        // The operation's Id names the client as it is stored now, and client.Id is the
        // replacement.
        var existingClient = dataManager.FarmInfo?.Clients?.FirstOrDefault(c => c.Id.Equals(updateIdOperation.Id));

        if (existingClient != null)
        {
            existingClient.Id = client.Id;
            existingClient.LastModifiedDate = client.LastModifiedDate;
            result = PendingOperationResult.Completed;
        }
        else
        {
            result = PendingOperationResult.NotFoundFailure;
        }

        return result;
    }// end:  UpdateId(...)


    /// <summary>
    /// Edit an existing object in the farm info.
    /// </summary>
    /// <param name="editOperation">The information to edit.</param>
    /// <param name="dataManager">The object's data manager.</param>
    /// <returns></returns>
    public PendingOperationResult Edit(IFarmOperation editOperation, IDataManager dataManager)
    {
        PendingOperationResult result = PendingOperationResult.Undefined;
        Client client = editOperation.Client;

        _logger.Info($"Editing Client: [{client.Name} ({client.Id})]");

        var existingClient = dataManager.FarmInfo?.Clients?.FirstOrDefault(c => c.Id == client.Id);

        if (existingClient != null)
        {
            // Only the name and modified date are copied. The Id is the match key, and other
            // fields are left as stored.
            existingClient.Name = client.Name;
            existingClient.LastModifiedDate = client.LastModifiedDate;
            result = PendingOperationResult.Completed;
        }
        else
        {
            result = PendingOperationResult.NotFoundFailure;
        }

        return result;
    }// end:  Edit(...)


    /// <summary>
    /// Remove an existing object in the farm info.
    /// </summary>
    /// <param name="removeOperation">The information to remove.</param>
    /// <param name="dataManager">The object's data manager.</param>
    /// <returns></returns>
    public PendingOperationResult Remove(IFarmOperation removeOperation, IDataManager dataManager)
    {
        PendingOperationResult result = PendingOperationResult.Undefined;
        Client client = removeOperation.Client;

        _logger.Info($"Removing Client: [{client.Name} ({client.Id})]");

        var existingClient = dataManager.FarmInfo?.Clients?.FirstOrDefault(c => c.Id == client.Id);

        if (existingClient != null)
        {
            // A client that any farm still names as ParentClient is kept, and the result is
            // AlreadyExists rather than a failure code of its own. Farms with a null ParentClient
            // never match.
            if (dataManager.FarmInfo.Farms.Any(x => x.ParentClient?.Id == client.Id))
            {
                result = PendingOperationResult.AlreadyExists;
            }
            else
            {
                dataManager.FarmInfo.RemoveFarmObject(FarmObjectType.Client, existingClient.Id);
                result = PendingOperationResult.Completed;
            }
        }
        else
        {
            // Also reached when FarmInfo or Clients is null, since the lookup then yields null.
            result = PendingOperationResult.NotFoundFailure;
        }

        return result;
    }// end:  Remove(...)


    public PendingOperationResult Select(IFarmOperation selectOperation, IDataManager dataManager)
    {
        // Selecting a client is not supported, whereas Select on bins reports Completed.
        return PendingOperationResult.UnsupportedOperation;
    }// end:  Select(...)


    public PendingOperationResult AssignNewId(IFarmOperation updateIdOperation, IDataManager dataManager)
    {
        Client client = updateIdOperation.Client;
        PendingOperationResult result = PendingOperationResult.Undefined;

        // This is the same duplicate search as for bins. Clients are grouped by whether their Id
        // matches, and the second client with that Id gets a new Guid while the first keeps it.
        // Each call changes at most one duplicate.
        var existingClient = dataManager.FarmInfo?.Clients?
            .GroupBy(t => t.Id == client.Id).Where(group => group.Key && group.Count() > 1)
                .FirstOrDefault()?.Skip(1).FirstOrDefault();

        if (existingClient != null)
        {
            existingClient.Id = Guid.NewGuid();
            existingClient.LastModifiedDate = DateTime.UtcNow;
            result = PendingOperationResult.Completed;
            // Logged after reassignment, so the new Id is shown.
            _logger.Info($"change duplicate Client Id: [{existingClient.Name}: {existingClient.Id} ");
        }
        else
        {
            // Returned both when the Id is unique and when FarmInfo or the client list is null.
            result = PendingOperationResult.NotFoundFailure;
        }

        return result;
    }// end:  AssignNewId(...)

    #endregion
}
