/*
 * Builds the polling parameter containers once, through the factory, and returns one of them by
 * its ContainerId, cast to the type the caller asks for.
 */
using Common.Tools;
using RenviRio.Communication;

namespace Velmezo.SD7.Parameters.Common;

public class MasterParameterContainer
{
    public IList<IPollingParameterContainer> Containers { get; }

    public MasterParameterContainer(IFormsDevice formsDevice, IDeviceConnection deviceConnection)
    {
        Containers = ParameterFactory.GetParameterContainers(formsDevice, deviceConnection)
            .ToList();
    }

    public T GetParameterContainer<T>(ContainerId id)
        where T : IPollingParameterContainer
    {
        // First throws when no container has the id, and the cast throws when T doesn't match that
        // container's type.
        return (T)Containers.First(x => x.ContainerType == id);
    }
}
