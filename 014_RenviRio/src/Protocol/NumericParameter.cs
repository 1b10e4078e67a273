using Common.Tools;
using RenviRio.Parameters;

namespace RenviRio.Protocol
{
    /// <summary>
    /// An integer of Descriptor.Width bytes; with a Scale of n the value shown is the integer
    /// divided by 10^n (raw 125 with Scale 1 is 12.5). ValueUpdated carries the parameter id and
    /// fires on the first value and on every change.
    /// </summary>
    public class NumericParameter : ControllerParameter
    {
        private readonly object _lock = new object();
        private decimal _raw;
        private bool _received;

        public NumericParameter(NumericParameterDescriptor descriptor) : base(descriptor)
        {
        }

        public event EventHandler<uint> ValueUpdated;

        private NumericParameterDescriptor NumericDescriptor => (NumericParameterDescriptor)Descriptor;

        /// <summary>
        /// The wire integer (unscaled), as a decimal.
        /// </summary>
        public override object Value
        {
            get
            {
                lock (_lock)
                {
                    return _raw;
                }
            }
            set => Update(RawValue.Encode(Convert.ToDecimal(value), NumericDescriptor.Width));
        }

        public decimal GetDecimalValue()
        {
            lock (_lock)
            {
                return _raw / Pow10(NumericDescriptor.Scale);
            }
        }

        /// <summary>
        /// Sets the scaled value, rounded to the nearest step of the scale.
        /// </summary>
        public void SetValue(decimal value)
        {
            var raw = Math.Round(value * Pow10(NumericDescriptor.Scale), MidpointRounding.AwayFromZero);
            SetValue(RawValue.Encode(raw, NumericDescriptor.Width));
        }

        /// <summary>
        /// Takes the first Width bytes (a shorter value is widened by its sign).
        /// </summary>
        public override void Update(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException(nameof(bytes));
            var raw = RawValue.Decode(bytes.Take(NumericDescriptor.Width).ToArray(), NumericDescriptor.IsSigned);
            lock (_lock)
            {
                if (_received && raw == _raw)
                    return;
                _received = true;
                _raw = raw;
            }

            EventsHelper.Fire(ValueUpdated, this, Descriptor.Id);
        }

        public override byte[] GetBytes()
        {
            lock (_lock)
            {
                return RawValue.Encode(_raw, NumericDescriptor.Width);
            }
        }

        private static decimal Pow10(int scale)
        {
            decimal result = 1;
            for (var i = 0; i < scale; i++)
            {
                result *= 10;
            }

            return result;
        }
    }
}
