/*
 * Holds a group of controller parameters with a polling priority, and raises two kinds of
 * notifications for them. Property changes are raised on the UI thread through the device. Any
 * single parameter can be packed into its own set packet, addressed either to the stored
 * connection or to a given controller, and handed to ParameterReadyToSend listeners.
 */
using Common.Tools;
using RenviRio.Communication;
using RenviRio.Protocol;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TormeVan.Parameters.Common
{
    public class ParameterContainer : IPollingParameterContainer
    {
        readonly IFormsDevice _device;
        readonly IDeviceConnection _deviceConnection;

        public PollingPriority PollingPriority { get; }
        public ParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, PollingPriority pollingPriority)
        {
            _device = device;
            _deviceConnection = deviceConnection;
            PollingPriority = pollingPriority;
            // Starts empty; derived classes fill it or replace it through the protected setter.
            Parameters = new List<ControllerParameter>();
        }

        public event EventHandler<Packet> ParameterReadyToSend;

        public IList<ControllerParameter> Parameters { get; protected set; }

        public virtual bool RequestUpdate { get; set; }
        public ContainerId ContainerType {get; protected set;}
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is passed.
        /// </summary>
        protected void FirePropertyChangedEvent([CallerMemberName] string property = null)
        {
            _device.FireOnUiThread(PropertyChanged, this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// A text parameter's text: the controller pads its strings with NULs, so it ends at the first.
        /// </summary>
        protected static string TextOf(StringParameter parameter) => parameter.GetValueString().Split('\0')[0];

        protected void FireParameterReadyToSendEvent(ControllerParameter parameter)
        {
                // With no connection, nothing is built or raised, and the caller is not told.
                if (_deviceConnection != null)
                {
                    // Each call builds a fresh packet holding just this one parameter. The packet
                    // is opened with the address, the parameter is added, and the packet is
                    // completed before listeners receive it.
                    ParameterSetFormatter formatter = new ParameterSetFormatter();
                    formatter.CreatePacket(_deviceConnection.Address);
                    formatter.Add(parameter);
                    formatter.CompletePacket();
                    EventsHelper.Fire(ParameterReadyToSend, this, formatter.Packet);
                }
        }
        /// <summary>
        /// Works like the method above, but uses the given controller's address instead of the
        /// stored connection.
        /// </summary>
        protected void FireParameterReadyToSendEventController(ControllerParameter parameter, IDeviceConnection controller)
        {
            if (controller != null)
            {
                ParameterSetFormatter formatter = new ParameterSetFormatter();
                formatter.CreatePacket(controller.Address);
                formatter.Add(parameter);
                formatter.CompletePacket();
                EventsHelper.Fire(ParameterReadyToSend, this, formatter.Packet);
            }
        }
    }
}
