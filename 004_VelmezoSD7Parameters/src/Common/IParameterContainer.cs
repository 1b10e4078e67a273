/*
 * Defines the container identifiers and the base contract every parameter container here builds
 * on: a list of ControllerParameter items, an event that hands out a Packet, a settable
 * RequestUpdate flag and the container's ContainerId.
 */
namespace Velmezo.SD7.Parameters.Common
{
    using System.ComponentModel;
    using RenviRio.Protocol;

    public enum ContainerId
    {
        UserInput = 0,

        Diagnostic = 1,

        UserPreset = 2,

        ManualControl = 3,

        Calibration = 4,

        Restricted = 5,

        Error = 6,

        File = 7,

        // The names the app looks the containers up by.
        MainScreen = UserInput,

        /// <summary>
        /// These three aliases share values with UserInput, Diagnostic and UserPreset, so ToString
        /// on 0, 1 or 2 may return either name, and a switch cannot have a case for both names.
        /// </summary>
        Diagnostics = Diagnostic,

        Preset = UserPreset,
    }

    public interface IParameterContainer
        : INotifyPropertyChanged
    {
        event EventHandler<Packet>? ParameterReadyToSend;

        IList<ControllerParameter> Parameters { get; }

        bool RequestUpdate { get; set; }

        ContainerId ContainerType { get; }
    }
}
