using Stateless.Reflection;

namespace TormeVan.Core.Master;

/// <summary>
/// This interface is meant to help synchronize
/// data between the local android file system running Syvofen
/// and when in connected state it's associated Syvofen controller.
/// </summary>
public interface IMasterDataSyncer
{
    /// <summary>
    /// Gets the current synchronization state of the master data (such as DeDirt, etc..)
    /// </summary>
    MasterDataState CurrentState { get; }

    /// <summary>
    /// Gets information about the state machine for the master data as well as it's triggers, states, contitions, etc...
    /// </summary>
    /// <returns>the state machine information for the master data.</returns>
    StateMachineInfo GetInfo();

    /// <summary>
    /// Event raised whenever the master data status is updated.
    /// </summary>
    event EventHandler<MasterDataEventArgs> MasterDataStatusUpdated;

    /// <summary>
    /// Event raised whenever firmware needs to be reprogrammed. If null firmware is reprogrammed, might raise
    /// firmware mismatch exception
    /// </summary>
    event EventHandler<EventArgs> ReprogrammingRequired;

    /// <summary>
    /// Event raised whenever parameter updates timed out during attempts to load them following program updates.
    /// </summary>
    event EventHandler<EventArgs> ParameterUpdatesTimedOut;

    /// <summary>
    /// Event raised when the controller is uninitialized (it's programed but has not had any values from the post factory config
    /// situation.
    /// </summary>
    event EventHandler<EventArgs> ControllerUninitializedDetected;

    /// <summary>
    /// Event raised whenever the cart id has changed on the controller.
    /// </summary>
    event EventHandler<EventArgs> CartIdChanged;

    /// <summary>
    /// Event raised when the cart serial number has not yet been set.
    /// </summary>
    event EventHandler<EventArgs> CartSerialHasNotBeenSet;
    

    /// <summary>
    /// Kicks off the master data synchronization
    /// </summary>
    Task StartMasterDataSyncer();

    /// <summary>
    /// Event raised whenever a failure case occurs in the state machine. The Master Data manager must reset at this point.
    /// </summary>
    event EventHandler<EventArgs> FileOperationFailed;

    /// <summary>
    /// Raised whenever an event such as missing cycles detected requires the controller to be in master mode.
    /// </summary>
    event EventHandler<EventArgs> MasterConnectionRequired;

    /// <summary>
    /// Raised whenever a data migration needs to occur, including extra information in the event args (such as Exception if occurred)
    /// </summary>
    event EventHandler<bool> DataMigrationInProgress;

    /// <summary>
    /// Event raised whenever the datamigration fails
    /// </summary>
    event EventHandler DataMigrationFailed;
}
