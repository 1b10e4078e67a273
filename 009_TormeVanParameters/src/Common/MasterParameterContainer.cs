using Common.Tools;
using RenviRio.Communication;

namespace TormeVan.Parameters.Common;

/// <summary>
/// Owns every container ParameterContainers builds for the connection: Containers are read with
/// plain reads, ExtendedContainers (values over 255 bytes) with extended reads. Polling them and
/// sending what they raise in ParameterReadyToSend is the app's SendingEngine's job; its
/// ParsingEngine applies the replies.
/// </summary>
public class MasterParameterContainer
{
    public IList<IPollingParameterContainer> Containers { get; }

    public IList<IPollingParameterContainer> ExtendedContainers { get; }

    public MasterParameterContainer(IFormsDevice formsDevice, IDeviceConnection deviceConnection)
    {
        Containers = ParameterContainers.GetParameterContainers(formsDevice, deviceConnection).ToList();
        ExtendedContainers = ParameterContainers.GetExtendedParameterContainers(formsDevice, deviceConnection).ToList();
    }

    /// <summary>
    /// Throws if no container has this id or T does not match its type.
    /// </summary>
    public T GetParameterContainer<T>(ContainerId id) where T : IPollingParameterContainer
    {
        return (T)Containers.First(x => x.ContainerType == id);
    }

    public T GetExtendedParameterContainer<T>(ContainerId id) where T : IPollingParameterContainer
    {
        return (T)ExtendedContainers.First(x => x.ContainerType == id);
    }
}
