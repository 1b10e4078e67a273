/*
 * Describes the active-truck parameter as a complex parameter and creates
 * CurrentControllerTruckInfoParameter stores for it. Validation does no checks: it returns null
 * for that parameter type and throws ArgumentException for any other.
 */
using System;
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
	public class CurrentControllerTruckParameterDescriptor : ControllerParameterDescriptor
	{
		public CurrentControllerTruckParameterDescriptor(uint id, string name) : 
            base(ParameterType.ComplexParameter, id, name)
		{
		}

		public string? Validate(CurrentControllerTruckInfoParameter parameter)
		{
			return null;
		}

		public override string Validate(ControllerParameter parameter)
		{
			// The type test fails on null, so a null parameter also throws ArgumentException.
			if (parameter is CurrentControllerTruckInfoParameter)
				return Validate((CurrentControllerTruckInfoParameter)parameter);
		
			throw new ArgumentException("Incorrect parameter type for validation.");
		}

		public override string Validate()
		{
			return null;
		}

		public override ControllerParameter CreateStoreInstance()
		{
            return new CurrentControllerTruckInfoParameter(this);
		}
	}
}
