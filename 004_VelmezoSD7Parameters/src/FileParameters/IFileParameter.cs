/*
 * Declares a file container with a single read-only unsigned value, so it cannot be negative.
 */
namespace Velmezo.SD7.Parameters.FileParameters
{
    using System.ComponentModel;

    using Velmezo.SD7.Parameters.Common;

    public interface IFileParameter
        : IPollingParameterContainer, INotifyPropertyChanged
    {
        uint PresetFileTimeValue { get; }
    }
}
