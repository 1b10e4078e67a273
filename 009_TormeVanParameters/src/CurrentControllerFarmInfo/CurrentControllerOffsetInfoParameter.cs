/*
 * Holds the active offset block for sending only. SetValue stores the bytes under a lock before
 * setting SetPending, Update discards controller data, and GetBytes returns the last bytes set, or
 * null.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
	public class CurrentControllerOffsetInfoParameter : ControllerParameter
	{

		public CurrentControllerOffsetInfoParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
		{
		}

		public override byte[] GetBytes()
		{
			return _value;
		}
		
		public override void SetValue(byte[] bytes)
		{
			Value = bytes;
			SetPending = true;
		}

		public override void Update(byte[] source)
		{
		}

		//*************************************************************************************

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
					// A value that is not a byte[] throws InvalidCastException; null is stored as
					// is.
					_value = (byte[])value;
				}
			}
		}

		private byte[] _value; // the 1 we send

		private readonly object _lock = new object();
	}
}
