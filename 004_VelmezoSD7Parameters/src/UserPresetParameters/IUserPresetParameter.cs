/*
 * Declares the active preset container: a settable name, plus down pressure, pitch and tine angle
 * values that can be read and written and are published through property change notifications.
 */
namespace Velmezo.SD7.Parameters.UserPresetParameters
{
    using System.ComponentModel;

    using Velmezo.SD7.Parameters.Common;
    using Velmezo.SD7.Parameters.Enums;

    public interface IUserPresetParameter
        : IPollingParameterContainer, INotifyPropertyChanged
    {
        decimal ActivePresetDownPressureValue { get; set; }

        decimal ActivePresetPitchValue { get; set; }

        decimal ActivePresetTineAngleValue { get; set; }

        string ActivePresetNameValue { get; set; }
    }
}
