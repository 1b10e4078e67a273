/*
 * Holds the active field block for sending only. SetValue stores the bytes under a lock and sets
 * SetPending, Update ignores controller data, and GetBytes returns the last bytes set, or null
 * before any SetValue.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
	// This is the Controller Field Parameter 
	public class CurrentControllerFieldInfoParameter : ControllerParameter
	{

		public CurrentControllerFieldInfoParameter(ControllerParameterDescriptor descriptor) : base(descriptor)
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
					// Accepts only a byte[] or null; any other object throws InvalidCastException.
					_value = (byte[])value;
				}
			}
		}

		private byte[] _value; // the 1 we send

		private readonly object _lock = new object();
	}
}
