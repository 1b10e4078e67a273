using System.ComponentModel;
using TormeVan.Common.Enums;

namespace TormeVan.Core.ModeManager;

/// <summary>
/// Interface specifying methods and properties to get the current operation mode, either master, masterlist, or standalone
/// based on the state of keys (RKEY) and if any connections have been denied or are pending.
/// </summary>
public interface IOperationModeManager : INotifyPropertyChanged, IConnectionValidator
{
    /// <summary>
    /// This event is raised when the app has requested Master mode by sending the Master mode request.
    /// </summary>
    event EventHandler<EventArgs> MasterModeRequested;
    /// <summary>
    /// This event is raised when the master mode response is received from the controller entirely (CheckMasterMode message is received)
    /// </summary>
    event EventHandler<EventArgs> MasterModeResponseReceived;
    
    /// <summary>
    /// This property is the current mode type based on the flags. It may or may not match the syvofen to be in
    /// the current mode, as flags are updated accordingly, and some messages to place the syvofen in master mode may
    /// have not been received yet, and thus these flags will be pending or denied.
    /// </summary>
    ModeType CurrentMode { get;}

    /// <summary>
    /// Allow the user to request master mode anytime. To change to master mode somewhere else in the application,
    /// call this method after the StartListenerLoop() method is called.
    /// </summary>
    void RequestMasterMode();

    /// <summary>
    /// Gets the stored RKEY on the controller, set from MasterList mode / from the active configuration.
    /// </summary>
    uint ControllerStoredKey { get; }
    
    
    /// <summary>
    /// Gets the Application master key (Intended to be in enc.Secrets.RC)
    /// </summary>
    uint MasterKey { get; }

    /// <summary>
    /// Sends the controller a request to connect with it.
    /// </summary>
    void SendMasterConnectRequest();

    /// <summary>
    /// Reset flags that are tied to the connection state for when the controller needs to be worked in different ways (slave mode, op mode, doesn't include it in the network...)
    /// </summary>
    void ResetConnection();
    
    /// <summary>
    /// Evaluates if the masterkey matches the syvofens RKEY (if there is one)
    /// </summary>
    void EvalutateConnectionMode();
}
