/*
 * Describes the active-field parameter as a complex parameter and creates
 * CurrentControllerFieldInfoParameter stores for it. Validation does no checks: it returns null
 * for that parameter type and throws ArgumentException for any other.
 */
using System;
using RenviRio.Protocol;

namespace TormeVan.Parameters.CurrentControllerFarmInfo
{
	public class CurrentControllerFieldParameterDescriptor : ControllerParameterDescriptor
	{
		public CurrentControllerFieldParameterDescriptor(uint id, string name) : 
            base(ParameterType.ComplexParameter, id, name)
		{
		}

		public string? Validate(CurrentControllerFieldInfoParameter parameter)
		{
			return null;
		}

		public override string Validate(ControllerParameter parameter)
		{
			// The type test fails on null, so a null parameter also throws ArgumentException.
			if (parameter is CurrentControllerFieldInfoParameter)
				return Validate((CurrentControllerFieldInfoParameter)parameter);
		
			throw new ArgumentException("Incorrect parameter type for validation.");
		}

		public override string Validate()
		{
			return null;
		}

		public override ControllerParameter CreateStoreInstance()
		{
            return new CurrentControllerFieldInfoParameter(this);
		}
	}
}
