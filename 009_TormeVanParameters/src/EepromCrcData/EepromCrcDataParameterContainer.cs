/*
 * Tracks the five EEPROM block CRCs reported by an EepromCrcDataParameter and reports which of
 * them changed. The constructor registers the parameter with the container and subscribes to its
 * ValueUpdated event. Each time a new frame is published, the handler reads Crc entries 0 to 4 and
 * compares them with the stored values. It then stores the new values through the properties, each
 * of which raises a property change only when its value differs. Last, it raises ConfigCrcUpdated
 * with flags for the changed blocks, if any.
 */
using Common.Tools;
using TormeVan.Common.Enums;
using TormeVan.Parameters.Common;
using RenviRio.Communication;


namespace TormeVan.Parameters.EepromCrcData
{
    public class EepromCrcDataParameterContainer: ParameterContainer, IEepromCrcDataParameter
    {

        #region Member Variables

        
        private EepromCrcDataParameter _eepromCrcDataParameter;
        /// <summary>
        /// All five CRC fields start at zero, so on the first frame every block that reports a
        /// non-zero CRC is flagged as updated.
        /// </summary>
        private uint _hoursEepromConfigCrc;
        private uint _parametersEepromConfigCrc;
        private uint _activeEepromConfigCrc;
        private uint _zeroesEepromConfigCrc;
        private uint _cartEepromConfigCrc;
        #endregion

        /// <summary>
        /// Registered with polling priority None and RequestUpdate set to true, whereas the
        /// joystick control container sets RequestUpdate to false.
        /// </summary>
        public EepromCrcDataParameterContainer(IFormsDevice device, IDeviceConnection deviceConnection, EepromCrcDataParameter eepromCrcDataParameter) : base(device, deviceConnection, PollingPriority.None)
        {
            _eepromCrcDataParameter = eepromCrcDataParameter;
            this.Parameters.Add(_eepromCrcDataParameter);
            _eepromCrcDataParameter.ValueUpdated += _eepromCrcDataParameter_ValueUpdated;
            this.RequestUpdate = true;
            this.ContainerType = ContainerId.EepromCrcData;
        }

        #region Event Handlers
        private void _eepromCrcDataParameter_ValueUpdated(object sender, uint e)
        {
            // Reads RawReadings from the sender, which the parameter assigns before it raises
            // ValueUpdated. Crc must hold at least five entries, or the indexing below throws.
            EepromCrcDataRawReadings rawReadings = ((EepromCrcDataParameter)sender).RawReadings;
            UpdatedBlockCrc updatedBlocks = UpdatedBlockCrc.None;
            uint hoursEepromConfigCrc = rawReadings.Crc[0];
            uint parametersEepromConfigCrc = rawReadings.Crc[1];
            uint activeEepromConfigCrc = rawReadings.Crc[2];
            uint zeroesEepromConfigCrc = rawReadings.Crc[3];
            uint cartEepromConfigCrc = rawReadings.Crc[4];

            // These comparisons must run before the properties are overwritten below; otherwise no
            // block would ever be flagged. Example: stored Hours is 5, the new Hours is 7 and the
            // others are unchanged, so updatedBlocks becomes Hours only.
            updatedBlocks |= HoursEepromConfigCrc != hoursEepromConfigCrc ? UpdatedBlockCrc.Hours : UpdatedBlockCrc.None;
            updatedBlocks |= ParametersEepromConfigCrc != parametersEepromConfigCrc ? UpdatedBlockCrc.Parameters : UpdatedBlockCrc.None;
            updatedBlocks |= ActiveEepromConfigCrc != activeEepromConfigCrc ? UpdatedBlockCrc.Active : UpdatedBlockCrc.None;
            updatedBlocks |= ZeroesEepromConfigCrc != zeroesEepromConfigCrc ? UpdatedBlockCrc.Zeroes : UpdatedBlockCrc.None;
            updatedBlocks |= CartEepromConfigCrc != cartEepromConfigCrc ? UpdatedBlockCrc.Cart : UpdatedBlockCrc.None;

            this.HoursEepromConfigCrc = hoursEepromConfigCrc;
            this.ParametersEepromConfigCrc = parametersEepromConfigCrc;
            this.ActiveEepromConfigCrc = activeEepromConfigCrc;
            this.ZeroesEepromConfigCrc = zeroesEepromConfigCrc;
            this.CartEepromConfigCrc = cartEepromConfigCrc;

            // ConfigCrcUpdated is raised only after all five properties hold the new values, so
            // handlers that read them see the current CRCs. Nothing is raised when all five match.
            if (updatedBlocks != UpdatedBlockCrc.None)
            {
                ConfigCrcUpdated?.Invoke(this, updatedBlocks);
            }
        }
        #endregion

        #region Events
        public event EventHandler<UpdatedBlockCrc> ConfigCrcUpdated;
        #endregion

        #region Properties

        public uint HoursEepromConfigCrc
        {
            get
            {
                return _hoursEepromConfigCrc;
            }
            set
            {
                // Assigns the value and raises PropertyChanged only on a real change. The other
                // four CRC properties follow the same pattern.
                if (_hoursEepromConfigCrc != value)
                {
                    _hoursEepromConfigCrc = value;
                    FirePropertyChangedEvent("HoursEepromConfigCrc");
                }
            }
        }

        public uint ParametersEepromConfigCrc
        {
            get
            {
                return _parametersEepromConfigCrc;
            }
            set
            {
                if (_parametersEepromConfigCrc != value)
                {
                    _parametersEepromConfigCrc = value;
                    FirePropertyChangedEvent("ParametersEepromConfigCrc");
                }
            }
        }

        public uint ActiveEepromConfigCrc
        {
            get
            {
                return _activeEepromConfigCrc;
            }
            set
            {
                if (_activeEepromConfigCrc != value)
                {
                    _activeEepromConfigCrc = value;
                    FirePropertyChangedEvent("ActiveEepromConfigCrc");
                }
            }
        }

        public uint ZeroesEepromConfigCrc
        {
            get
            {
                return _zeroesEepromConfigCrc;
            }
            set
            {
                if (_zeroesEepromConfigCrc != value)
                {
                    _zeroesEepromConfigCrc = value;
                    FirePropertyChangedEvent("ZeroesEepromConfigCrc");
                }
            }
        }

        public uint CartEepromConfigCrc
        {
            get
            {
                return _cartEepromConfigCrc;
            }
            set
            {
                if (_cartEepromConfigCrc != value)
                {
                    _cartEepromConfigCrc = value;
                    FirePropertyChangedEvent("CartEepromConfigCrc");
                }
            }
        }
        #endregion
    }
}
