/*
 * Presents the controller file-status word as six bindable flags and lets callers set request bits
 * in it. When the wrapped ControllerFileCrcParameter announces a status, the handler copies its
 * flags into the properties, raises ResendFileRequested and sets RequestUpdate. LowerFlag and
 * RaiseFlag each read the current word, OR in one bit, store the result with SetValue and fire the
 * parameter-ready-to-send event for it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Parameters.Common;
using TormeVan.Parameters.MasterdataFileCrc;
using TormeVan.Parameters.ControllerFileCrc;
using RenviRio.Communication;

namespace TormeVan.Parameters.ControllerFileCrc
{
    public class ControllerFileCrcParameterContainer : ParameterContainer, IControllerFileCrcParameter
    {
        /// <summary>
        /// These flag setters raise PropertyChanged on every assignment, even when the value is
        /// unchanged.
        /// </summary>
        public bool ResendFarmInfo
        {
            get => _resendFarmInfo;
            set
            {
                _resendFarmInfo = value;
                FirePropertyChangedEvent("ResendFarmInfo");
            }
        }
        
        public bool ResendUnloads
        {
            get => _resendUnloads;
            set
            {
                _resendUnloads = value;
                FirePropertyChangedEvent("ResendUnloads");
            }
        }
        
        public bool ResendTransfers
        {
            get => _resendTransfers; 
            set
            {
                _resendTransfers = value;
                FirePropertyChangedEvent("ResendTransfers"); 
            }
        }
        
        public bool NewFarmInfoSentToController
        {
            get => _newFarmInfoSentToController;
            set
            {
                _newFarmInfoSentToController = value;
                FirePropertyChangedEvent("NewFarmInfoSentToController");
            }
        }
        
        public bool NewUnloadsSentToController
        {
            get => _newUnloadsSentToController; 
            set
            {
                _newUnloadsSentToController = value;
                FirePropertyChangedEvent("NewUnloadsSentToController");
            }
        }
        
        public bool NewTransfersSentToController
        {
            get => _newTransfersSentToController;
            set
            {
                _newTransfersSentToController = value;
                FirePropertyChangedEvent("NewTransfersSentToController");
            }
        }
        

        /// <summary>
        /// Raised after each status announcement, once all six flags are copied.
        /// </summary>
        public event EventHandler? ResendFileRequested;

        //********************************************************************************

        public void LowerFlag(ControllerFileCrcParameterFlags flagToLower)
        {
            // Returns without change unless at least one resend flag is set.
            if (!ResendFarmInfo && !ResendUnloads && !ResendTransfers)
                return;
            // Unlike RaiseFlag, no zero default is used here, so a parameter that has never held a
            // value makes BitConverter throw.
            short value = BitConverter.ToInt16(_controllerFileCrcParameter.GetBytes(), 0);
            // Flag n sets bit n + 2; an enum value of 1 sets bit 3, mask 0x0008. OR keeps every
            // other bit, and nothing here clears one.
            value = (short)(value | (1 << ((int)flagToLower + 2)));
            _controllerFileCrcParameter.SetValue(BitConverter.GetBytes(value));
            FireParameterReadyToSendEvent(_controllerFileCrcParameter);
        }

        public void RaiseFlag(ControllerFileCrcParameterFlags flagToRaise)
        {
            // A parameter with no stored value is treated as the word zero.
            short value = BitConverter.ToInt16(_controllerFileCrcParameter.GetBytes() ?? new byte[sizeof(short)], 0);
            // Flag n sets bit n + 5; an enum value of 1 sets bit 6, mask 0x0040.
            value = (short)(value | (1 << ((int) flagToRaise + 5)));
            _controllerFileCrcParameter.SetValue(BitConverter.GetBytes(value));
            FireParameterReadyToSendEvent(_controllerFileCrcParameter);
        }

        //********************************************************************************

        public override bool RequestUpdate
        {
            get => _requestUpdate;
            set
            {
                // Requesting an update also clears the parameter's SetPending; setting false
                // leaves SetPending alone.
                if(value) _controllerFileCrcParameter.SetPending = false;
                _requestUpdate = value;
            }
        }

        public ControllerFileCrcParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, ControllerFileCrcParameter controllerFileCrcParameter) :
            base(device, deviceConnection, PollingPriority.Low)
        {
            _controllerFileCrcParameter = controllerFileCrcParameter;
            Parameters.Add(_controllerFileCrcParameter);
            ContainerType = ContainerId.ControllerFileCrc;
            // Starts with SetPending cleared; each later status announcement clears it again
            // through RequestUpdate.
            _controllerFileCrcParameter.SetPending = false;
            _controllerFileCrcParameter.ValueUpdated += ControllerFileCrcParameterOnValueUpdated;
        }

        private void ControllerFileCrcParameterOnValueUpdated(object? sender, ControllerFileStatus e)
        {
            ResendFarmInfo = e.ResendFarmInfo;
            ResendUnloads = e.ResendUnloads;
            ResendTransfers = e.ResendTransfers;
            NewFarmInfoSentToController = e.NewFarmInfoSentToController;
            NewUnloadsSentToController = e.NewUnloadsSentToController;
            NewTransfersSentToController = e.NewTransfersSentToController;
            ResendFileRequested?.Invoke(this, EventArgs.Empty);
            // Runs last, after listeners of ResendFileRequested have seen the new flags.
            RequestUpdate = true;
        }

        //********************************************************************************

        readonly ControllerFileCrcParameter _controllerFileCrcParameter;
        
        private bool _resendFarmInfo;
        private bool _resendUnloads;
        private bool _resendTransfers;
        private bool _newFarmInfoSentToController;
        private bool _newUnloadsSentToController;
        private bool _newTransfersSentToController;
        /// <summary>
        /// Starts true, so an update is requested before any status has arrived.
        /// </summary>
        private bool _requestUpdate = true;

    }
}
