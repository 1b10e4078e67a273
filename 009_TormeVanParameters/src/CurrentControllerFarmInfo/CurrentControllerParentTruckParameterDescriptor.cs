/*
 * Describes the active parent-truck parameter as a complex parameter and creates
 * CurrentControllerParentTruckInfoParameter stores for it. Validation does no checks: it returns
 * null for that parameter type and throws ArgumentException for any other type.
 */
using System;
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
	public class CurrentControllerParentTruckParameterDescriptor : ControllerParameterDescriptor
	{
		public CurrentControllerParentTruckParameterDescriptor(uint id, string name) : 
            base(ParameterType.ComplexParameter, id, name)
		{
		}

		public string? Validate(CurrentControllerParentTruckInfoParameter parameter)
		{
			return null;
		}

		public override string Validate(ControllerParameter parameter)
		{
			// The type test fails on null, so a null parameter also throws ArgumentException.
			if (parameter is CurrentControllerParentTruckInfoParameter)
				return Validate((CurrentControllerParentTruckInfoParameter)parameter);
		
			throw new ArgumentException("Incorrect parameter type for validation.");
		}

		public override string Validate()
		{
			return null;
		}

		public override ControllerParameter CreateStoreInstance()
		{
            return new CurrentControllerParentTruckInfoParameter(this);
		}
	}
}
