/*
 * Holds the controller's file-status word as two bytes and announces accepted updates as
 * ControllerFileStatus events. Update throws on null, drops wrong-length blocks, and debounces
 * repeats: an unchanged word is announced again only after the repeat count passes MINIMUM_CYCLES,
 * and an unchanged zero word never is. SetValue and the Value setter store bytes without an event,
 * and SetValue also sets SetPending.
 */
#nullable enable

using System;
using System.Linq;
using System.Runtime.InteropServices;
using TormeVan.Parameters.MasterdataFileCrc;
using RenviRio.Protocol;
using System.Diagnostics.CodeAnalysis;
namespace TormeVan.Parameters.ControllerFileCrc
{
    public class ControllerFileCrcParameter : ControllerParameter
    {
        [SuppressMessage("Style", "VSTHRD003:Avoid awaiting foreign Tasks", Justification = "<Pending>")]
        public ControllerFileCrcParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
        {
        }

        #region Properties

        public override object? Value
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
                    _value = (byte[]?)value;
                }
            }
        }

        #endregion Properties

        #region Public Methods

        public override byte[]? GetBytes()
        {
            lock (_lock)
            {
                return _value;
            }
            
        }

        public override void SetValue(byte[]? bytes)
        {
            SetPending = true;
            lock (_lock)
            {
                _value = bytes;
            }
        }

        public override void Update(byte[]? source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            if (source.Count() != _expectedParameterSize)
                return;
            
            lock (_lock)
            {
                _cycles++;
                
                // For an unchanged non-zero word, calls one to five return here with _cycles 1 to
                // 5; the sixth sees 6, resets the count and re-announces the word.
                if (_value != null && source.SequenceEqual(_value) && _cycles <= MINIMUM_CYCLES)
                    return;
                // Any call that gets this far restarts the count, including one with a changed
                // word.
                _cycles = 0;

                // An unchanged zero word is never re-announced, whatever the count.
                if (_value != null && source.SequenceEqual(_value) && BitConverter.ToInt16(_value, 0) == 0)
                    return;
            }
            
            Value = source;
            
            lock (_lock)
            {
                // The status is decoded from the first two bytes, and handlers run while _lock is
                // held.
                if (_value != null)
                    ValueUpdated?.Invoke(this, new ControllerFileStatus(BitConverter.ToInt16(_value, 0)));
            }
        }


        #endregion Public Methods

        #region Private Methods

        #endregion Private Methods

        #region Events

        #endregion Events

        #region Fields

        public event EventHandler<ControllerFileStatus>? ValueUpdated;

        private const short MINIMUM_CYCLES = 5;
        private readonly int _expectedParameterSize = Marshal.SizeOf(typeof(short));
        private byte[]? _value;
        private readonly object _lock = new();
        /// <summary>
        /// Static, so one count is shared by every instance.
        /// </summary>
        private static short _cycles = 0;
        #endregion Fields
    }
}
