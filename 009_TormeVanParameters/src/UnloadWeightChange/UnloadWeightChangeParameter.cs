/*
 * Decodes a fixed 75-byte unload weight-change record into public fields: a state byte, an
 * event-mode byte, signed and unsigned 32-bit weights, two timestamps stored as low/high 32-bit
 * pairs, and boolean flags. Update drops buffers of any other length or identical to the stored
 * bytes. Otherwise it overwrites every decoded field, stores the buffer and raises ValueUpdated
 * with the descriptor id. SetValue sets SetPending before running Update, and assigning Value
 * stores bytes without decoding them.
 */
using System;
using System.Linq;
using TormeVan.Common;
using TormeVan.Common.Enums;
using Common.Tools;
using RenviRio.Communication;
using RenviRio.Protocol;

namespace TormeVan.Parameters.UnloadWeightChange
{
    public class UnloadWeightChangeParameter : ControllerParameter
    {
        public event EventHandler<UInt32> ValueUpdated;
        private readonly object _lock = new object();
        private const int PARAMETER_SIZE = 75;

        private byte[] _value;

        /// <summary>
        /// Weights travel as integer thousandths: a raw Int32 of 12345 decodes to 12.345.
        /// </summary>
        public const int WEIGHT_SCALE = 1000;

        public WeightChangeState WeightChangeState;
        public UnloadEventMode UnloadEventMode;

        public Double FilteredWeight;

        public Double TopThresholdWeight;
        public Double UnloadStartWeight;
        public Double UnloadEndWeight;
        public Double WeightUnloading;
        public Double UnloadTotalWeight;
        public Double ResidualWeightEstimate;

        public Double HighSample;
        public Double LowSample;

        public Double BottomThresholdWeight;

        public Double CartloadTotalWeight;
        public Double CartloadUnloadingWeight;

        public Boolean WeightTargetReached;

        public Boolean WeightAlarm1Reached;
        public Boolean WeightAlarm2Reached;
        public Boolean WeightAlarm3Reached;
        public Boolean WeightAlarm4Reached;

        public DateTime UnloadEndDateTime;
        public DateTime UnloadStartDateTime;
        public DateTime LastSample;


        public UnloadWeightChangeParameter(ControllerParameterDescriptor descriptor)
            : base(descriptor)
        {
        }

        public override byte[] GetBytes()
        {
            return _value;
        }

        public override void SetValue(Byte[] bytes)
        {
            SetPending = true;
            Update(bytes);
        }

        public override void Update(Byte[] source)
        {
            if (source == null)
                throw new ArgumentNullException("bytes");

            int size = source.Count();
            if (size != PARAMETER_SIZE)
            {
                return;
            }

            if (_value != null && source.SequenceEqual(_value))
            {
                return;
            }

            // The first two bytes are cast straight to enums, so an unknown byte yields an
            // undefined enum value rather than an error.
            WeightChangeState = (WeightChangeState)source[0];
            UnloadEventMode = (UnloadEventMode)source[1];

            // BitConverter reads in the host's byte order, and each weight takes four bytes from
            // the given offset, so offset 2 covers bytes 2 to 5.
            FilteredWeight = (double)BitConverter.ToInt32(source, 2) / (double)WEIGHT_SCALE;

            HighSample = (double)BitConverter.ToInt32(source, 6) / (double)WEIGHT_SCALE;
            LowSample = (double)BitConverter.ToInt32(source, 10) / (double)WEIGHT_SCALE;

            TopThresholdWeight = (double)BitConverter.ToInt32(source, 14) / (double)WEIGHT_SCALE;
            BottomThresholdWeight = (double)BitConverter.ToInt32(source, 18) / (double)WEIGHT_SCALE;

            UnloadStartWeight = (double)BitConverter.ToInt32(source, 22) / (double)WEIGHT_SCALE;
            UnloadEndWeight = (double)BitConverter.ToInt32(source, 26) / (double)WEIGHT_SCALE;
            WeightUnloading = (double)BitConverter.ToInt32(source, 30) / (double)WEIGHT_SCALE;
            // Total unloaded weight is read unsigned, unlike the weights around it, so a raw value
            // above Int32.MaxValue stays positive.
            UnloadTotalWeight = (double)BitConverter.ToUInt32(source, 34) / (double)WEIGHT_SCALE;

            CartloadTotalWeight = (double)BitConverter.ToInt32(source, 38) / (double)WEIGHT_SCALE;
            CartloadUnloadingWeight = (double)BitConverter.ToInt32(source, 42) / (double)WEIGHT_SCALE;

            // Start and end times are each split into a low and a high 32-bit word, which
            // UIntDateTimeConverter combines after all other fields are read.
            var unloadStartDateLow = BitConverter.ToUInt32(source, 46);
            var unloadStartDateHigh = BitConverter.ToUInt32(source, 50);

            var unloadEndDateLow = BitConverter.ToUInt32(source, 54);
            var unloadEndDateHigh = BitConverter.ToUInt32(source, 58);

            // This flag is a single byte, and any nonzero byte reads as true. The residual
            // estimate follows at offset 63, so from here on the fields are no longer four-byte
            // aligned.
            WeightTargetReached = BitConverter.ToBoolean(source, 62);
            ResidualWeightEstimate = (double)BitConverter.ToUInt32(source, 63) / (double)WEIGHT_SCALE;

            WeightAlarm1Reached = BitConverter.ToBoolean(source, 67);
            WeightAlarm2Reached = BitConverter.ToBoolean(source, 68);
            WeightAlarm3Reached = BitConverter.ToBoolean(source, 69);
            WeightAlarm4Reached = BitConverter.ToBoolean(source, 70);

            UnloadStartDateTime = UIntDateTimeConverter.GetDateTime(unloadStartDateLow, unloadStartDateHigh);
            UnloadEndDateTime = UIntDateTimeConverter.GetDateTime(unloadEndDateLow, unloadEndDateHigh);
           
            // Stored after decoding, so the next identical buffer is rejected by the SequenceEqual
            // check.
            _value = source;

            EventsHelper.Fire(ValueUpdated, this, Descriptor.Id);
        }

        public override object Value
        {
            get
            {
                lock (_lock)
                {
                    return _value;
                }
            }

            set
            {
                lock (_lock)
                {
                    // Setting Value replaces the bytes without refreshing the decoded fields,
                    // which keep the results of the last Update.
                    _value = (byte[])value;
                }
                EventsHelper.Fire(ValueUpdated, this, Descriptor.Id);
            }
        }
    }
}
