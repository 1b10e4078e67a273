/*
 * A plain mutable record of one parameter's id, name, type, unit, resolution, range, default and
 * current value and read-only flag, each set independently through public setters.
 */
using RenviRio.Protocol;
namespace TormeVan.Parameters.StoredParameters
{
   public class StoredParameter
   {
	public StoredParameter()
	{
	}

      public uint Id { get; set; }
      public string Name { get; set; }
      public ParameterType Type { get; set; }
      public string Unit { get; set; }
      public double Resolution { get; set; }
      public double MinValue { get; set; }
      public double MaxValue { get; set; }
      public double DefaultValue { get; set; }
      public double Value { get; set; }
      public bool ReadOnly { get; set; }
   }
}
