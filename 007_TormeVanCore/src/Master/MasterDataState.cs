namespace TormeVan.Core.Master;

/// <summary>
/// The states that represent the master data status of the app.
/// </summary>
public enum MasterDataState
{
    /// <summary>
    /// default startup state.
    /// </summary>
    Start,
    
    /// <summary>
    /// Triggered by start state, when everything is initialized.
    /// </summary>
    Initialize,
    /// <summary>
    /// Triggered by Initialize state to verify the controller is indeed plugged in.
    /// </summary>
    VerifyConnection,
    /// <summary>
    /// State triggered by VerifyConnection or a state error
    /// </summary>
    Disconnected,
    /// <summary>
    /// State that is triggered by VerifyState or an error
    /// When the controller firmware needs to be updated to a newer or older version based
    /// on the plugged in controller firmware version
    /// </summary>
    FirmwareUpdateRequired,
    /// <summary>
    /// State that is triggered by VerifyConnectoin or FirmwareUpdate
    /// When the parameter updates timed out during verify connection, this
    /// is flagged to trigger appropriate events and to immediately transition to the
    /// Disconnected state and reset.
    /// </summary>
    ParametersTimedOut,
    /// <summary>
    /// Triggered by VerifyConnection when the cart id has not been set or needs to be updated.
    /// </summary>
    UpdateCartId,
    /// <summary>
    /// Triggered by VerifyConnection when the controller is unitialized (if it has not received post factory configuration)
    /// </summary>
    ControllerUninitialized,
    /// <summary>
    /// Triggered when the firmware versions match or UpdateCartId has occurred or verify connection succeeded.
    /// Used for creating a restore point before files are sync'ed with the controller.
    /// </summary>
    CreateRestorePoint,
    /// <summary>
    /// Triggered from UpdateCartId or ValidateConnection. Used for syncronizing controller time
    /// and requesting master mode
    /// </summary>
    ApplyConnection,
    /// <summary>
    /// Triggered by ApplyConnection(Request) sometime after AcknowledgeMasterMode/CheckMasterMode response is received and 
    /// the connection is applied. This is the state requesting files from the controller
    /// that are only pulled at startup.
    /// </summary>
    FileSync,
    /// <summary>
    /// Occurs when the startup file sync is unexpected, this is different then the corruption case.
    /// </summary>
    FileSyncFailure,
    /// <summary>
    /// This is the state that is triggered after file sync. In this state, for connected mode, the android device is waiting for the
    /// next element of the current connected state operation to be invoked. The next state's can be Redo or Undo. This state 'holds'
    /// the state of the current values that will be applied.
    /// </summary>
    Hold,
    /// <summary>
    /// This state is entered if files need to be synchronized with the controller and files are sync'ed.
    /// </summary>
    RequestExecutePermission,
    /// <summary>
    /// Triggered by the update master data button,
    /// RequestExecutePermission, or in response to other commands pending
    /// in the pending.txt file. This is the state requesting files from the controller
    /// that are only pulled at startup.
    /// </summary>
    ApplyOperations,
    /// <summary>
    /// Triggered if the connection is from a firmware version that requires CRC conversion of the md5 checksum
    /// during a connection change.
    /// This is the state requesting files from the controller and computing a new md5 sum with CRC embedded for
    /// master data files.
    /// </summary>
    CrcConversionRequired,
    /// <summary>
    /// Triggered when the controller is programmed with a different product (such as HopperTop.xml instead of Syvofen.xml)
    /// </summary>
    ControllerProgrammedWithDifferentVelmezoProduct,
    /// <summary>
    /// Triggered when data migration from version 8 to version 9 is required.
    /// </summary>
    DataMigrationRequired,
}
