/*
 * Describes the UnloadWeightChange parameter type: the constructor tags it with
 * ParameterType.UnloadWeightChange, both validation paths for the right type return null, and
 * CreateStoreInstance builds an UnloadWeightChangeParameter bound to this descriptor.
 */
using System;
using RenviRio.Protocol;
namespace TormeVan.Parameters.UnloadWeightChange
{
   public class UnloadWeightChangeParameterDescriptor : ControllerParameterDescriptor
   {
      public UnloadWeightChangeParameterDescriptor(UInt32 id, String name) : base(ParameterType.UnloadWeightChange, id, name) { }

      public string Validate(UnloadWeightChangeParameter parameter)
      {
         //Nothing to validate
         return null;
      }

      /// <summary>
      /// A parameter of any other type, or null, fails the type check and throws ArgumentException
      /// instead of returning a message.
      /// </summary>
      public override string Validate(ControllerParameter parameter)
      {
         if (parameter is UnloadWeightChangeParameter)
            return Validate((UnloadWeightChangeParameter)parameter);
         throw new ArgumentException("Incorrect parameter type for validation.");
      }

      public override String Validate()
      {
         //Nothing to validate.
         return null;
      }

      public override ControllerParameter CreateStoreInstance()
      {
         return new UnloadWeightChangeParameter(this);
      }
   }
}
