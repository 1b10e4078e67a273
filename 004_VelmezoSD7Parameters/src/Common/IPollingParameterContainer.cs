/*
 * Extends the base container with a read-only PollingPriority, which every container interface
 * below inherits.
 */
namespace Velmezo.SD7.Parameters.Common
{
    using System.ComponentModel;

    public interface IPollingParameterContainer
        : IParameterContainer, INotifyPropertyChanged
    {
        PollingPriority PollingPriority { get; }
    }
}
