using System.ComponentModel;
using RenviRio.Protocol;

namespace TormeVan.Parameters.Common;

/// <summary>
/// A group of controller parameters that polls and sends together and reports property changes for
/// binding.
/// </summary>
public interface IParameterContainer : INotifyPropertyChanged
{
    /// <summary>
    /// The event to request that a packet needs to be sent to the controller.
    /// </summary>
    event EventHandler<Packet> ParameterReadyToSend;
    /// <summary>
    /// List of the <see cref="ControllerParameter" /> that this <see cref="ParameterContainer" /> holds.
    /// </summary>
    IList<ControllerParameter> Parameters { get; }
    /// <summary>
    /// Flag to indicate if the <see cref="ParameterContainer" /> needs to update its <see cref="ControllerParameter" />.
    /// </summary>
    bool RequestUpdate { get; set; }
    /// <summary>
    /// Key used to determine the type of <see cref="ParameterContainer" />.
    /// </summary>
    ContainerId ContainerType { get; }
    
}
