/*
 * Adds a polling priority to a parameter container; CartParameterContainer passes Low to its base
 * constructor.
 */
using TormeVan.Parameters.Common;
using RenviRio.Protocol;

namespace TormeVan.Parameters.Common
{
    public interface IPollingParameterContainer : IParameterContainer
    {
        PollingPriority PollingPriority { get; }
    }
}
