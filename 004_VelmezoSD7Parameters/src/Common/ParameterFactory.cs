/*
 * Builds the polling parameter containers for a device connection, and creates numeric and string
 * parameters through a shared registry that keeps one object per parameter id. NumParam turns a
 * parameter type into signedness and byte width, builds a descriptor, and passes the new parameter
 * through EnsureSingleInstance; StringParam does the same for strings. The registry is static and
 * locked, so a repeated definition returns the first object, while a conflicting one throws.
 */
using System;
using System.Collections.Generic;
using Common.Tools;
using Velmezo.SD7.Parameters.CalibrationParameters;
using Velmezo.SD7.Parameters.DiagnosticsParameter;
using Velmezo.SD7.Parameters.ErrorParameters;
using Velmezo.SD7.Parameters.FileParameters;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.ManualControlParameters;
using Velmezo.SD7.Parameters.RestrictedParameters;
using Velmezo.SD7.Parameters.UserPresetParameters;
using RenviRio.Communication;
using RenviRio.Protocol;


namespace Velmezo.SD7.Parameters.Common
{
    public static class ParameterFactory
    {
        /// <summary>
        /// Keyed by descriptor id; the code here only adds entries, so the first definition of an
        /// id lasts for the process.
        /// </summary>
        private static readonly Dictionary<uint, ControllerParameter> _parametersById =
            new Dictionary<uint, ControllerParameter>();


        /// <summary>
        /// Builds a new list of eight containers on every call, all sharing the same device and
        /// connection.
        /// </summary>
        public static IEnumerable<IPollingParameterContainer> GetParameterContainers(IFormsDevice device, IDeviceConnection deviceConnection)
        {
            return new List<IPollingParameterContainer>
            {
                new MainParameterContainer(device, deviceConnection),
                new DiagnosticParameterContainer(device, deviceConnection),
                new UserPresetParameterContainer(device, deviceConnection),
                new ManualControlParameterContainer(device, deviceConnection),
                new CalibrationParameterContainer(device, deviceConnection),
                new RestrictedParameterContainer( device, deviceConnection),
                new ErrorParameterContainer(device, deviceConnection),
                new FileParameterContainer( device, deviceConnection),
            };
        }



        /// <summary>
        /// Returns the registered object when the id is already known and type, name, units and
        /// scale all match. For example, defining id 5 with scale 2 and then with scale 3 throws.
        /// </summary>
        private static T EnsureSingleInstance<T>(T parameter) where T : ControllerParameter
        {
            lock (_parametersById)
            {
                ControllerParameter existingParameter;

                if (_parametersById.TryGetValue(parameter.Descriptor.Id, out existingParameter))
                {
                    // Scale is read through "as", so for two string descriptors both sides are
                    // null and match, while a numeric descriptor set against a non-numeric one
                    // always mismatches.
                    if (parameter.Descriptor.ParameterType != existingParameter.Descriptor.ParameterType ||
                        parameter.Descriptor.Name != existingParameter.Descriptor.Name ||
                        parameter.Descriptor.Units != existingParameter.Descriptor.Units ||
                        ((parameter.Descriptor as NumericParameterDescriptor)?.Scale != (existingParameter.Descriptor as NumericParameterDescriptor)?.Scale))
                    {
                        throw new ArgumentException("Parameter '" + parameter.Descriptor.Name + "' doesn't match prior definition!");
                    }

                    return (T) existingParameter;
                }

                _parametersById.Add(parameter.Descriptor.Id, parameter);
                return parameter;
            }
        }

        public static NumericParameter NumParam(ParameterType type, ParameterId id, string name, int scale = 0, string units = null)
        {
            bool isSigned;
            int width;

            // Array types take the width of one element, so Uint16Array gives unsigned and 2
            // bytes; both enumeration types are unsigned.
            switch (type)
            {
                case ParameterType.Uint8:
                case ParameterType.Uint8Array:      (isSigned, width) = (false, 1); break;
                case ParameterType.Uint16:
                case ParameterType.Uint16Array:     (isSigned, width) = (false, 2); break;
                case ParameterType.Uint32:
                case ParameterType.Uint32Array:     (isSigned, width) = (false, 4); break;
                case ParameterType.Uint64:
                case ParameterType.Uint64Array:     (isSigned, width) = (false, 8); break;
                case ParameterType.Sint8:
                case ParameterType.Sint8Array:      (isSigned, width) = (true, 1);  break;
                case ParameterType.Sint16:
                case ParameterType.Sint16Array:     (isSigned, width) = (true, 2);  break;
                case ParameterType.Sint32:
                case ParameterType.Sint32Array:     (isSigned, width) = (true, 4);  break;
                case ParameterType.Sint64:
                case ParameterType.Sint64Array:     (isSigned, width) = (true, 8);  break;
                case ParameterType.Enumeration8:    (isSigned, width) = (false, 1); break;
                case ParameterType.Enumeration16:   (isSigned, width) = (false, 2); break;

                case ParameterType.String: throw new ArgumentException("String is not a numeric parameter type!");

                default: throw new ArgumentException($"Unknown parameter type: {type}!");
            }

            // Scale and units are set before registration so they take part in the match check; if
            // the id exists, this new object is discarded.
            return EnsureSingleInstance(new NumericParameter(new NumericParameterDescriptor(type, (uint) id, name, isSigned, width) { Scale = scale, Units = units }));
        }

        public static StringParameter StringParam(ParameterId id, string name)
        {
            // Units stay unset here, so a string parameter only matches a prior definition whose
            // units are the same.
            return EnsureSingleInstance(new StringParameter(new StringParameterDescriptor((uint) id, name)));
        }


    }
}
