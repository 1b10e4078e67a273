/*
 * Converts a logged data entry, which holds a list of parameter records keyed by numeric id, into
 * either a raw-readings Load or an UnloadDataLog with scaled values. Both conversions read every
 * field through GetParamValueFromEntry, which finds the parameter with the matching id and returns
 * the value slot selected by the requested type. A missing id or a null slot yields zero, an empty
 * string or false instead of an error. EntryToUnloadDataLog also takes the previous entry's date,
 * time and millisecond offset, so that an entry without its own timestamp can be placed relative
 * to the one before it.
 */
using TormeVan.Common;
using TormeVan.Common.DataModels;
using TormeVan.Common.Enums;
using TormeVan.Common.RawReadings;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.Common;
using System;
using System.Linq;

namespace TormeVan.Core
{
    public static class DataLogParser
    {
        /// <summary>
        /// Copies each parameter without scaling, keeping each base id and its "17th" companion as
        /// separate fields; any parameter absent from the entry becomes 0 in the result.
        /// </summary>
        public static Load EntryToLoad(DataLogEntry entry) =>
            new UnloadDetectedRawReadings
            {
                UnloadId = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectUnloadId),
                UnloadIdExtended = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectUnloadId17th),
                FieldId = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectFieldId),
                FieldIdExtended = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectFieldId17th),
                TruckId = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectTruckId),
                TruckIdExtended = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectTruckId17th),
                BinId = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectBinId),
                BinIdExtended = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectBinId17th),
                CropId = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectCropId),
                CropIdExtended = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectCropId17th),
                TruckloadId = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectTruckloadId),
                TruckloadIdExtended = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectTruckloadId17th),
                UnloadWeight1000ths = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectUnload1000ths),
                CropDensity1000ths = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectCropDensity1000ths),
                CropTemperature10ths = GetParamValueFromEntry<int>(entry, ParameterId.UnloadDetectCropTemperature10ths),
                CropMoisture10ths = GetParamValueFromEntry<uint>(entry, ParameterId.UnloadDetectCropMoisture10ths),
                Offset10000ths = GetParamValueFromEntry<int>(entry, ParameterId.UnloadDetectOffset10000ths),
                Latitude = GetParamValueFromEntry<long>(entry, ParameterId.UnloadDetectLatitude),
                Longitude = GetParamValueFromEntry<long>(entry, ParameterId.UnloadDetectLongitude),
                StartDate = GetParamValueFromEntry<uint>(entry, ParameterId.UnloadDetectUnloadStartDate),
                StartTime = GetParamValueFromEntry<uint>(entry, ParameterId.UnloadDetectUnloadStartTime),
                EndDate = GetParamValueFromEntry<uint>(entry, ParameterId.UnloadDetectUnloadEndDate),
                EndTime = GetParamValueFromEntry<uint>(entry, ParameterId.UnloadDetectUnloadEndTime),
                CalibrationFactor = GetParamValueFromEntry<uint>(entry, ParameterId.UnloadDetectScaleSlopeCalib1000ths),
                ParentTruckloadId = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectParentTruckloadId),
                ParentTruckloadIdExtended = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectParentTruckloadId17th),
                ParentTruckId = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectParentTruckId),
                ParentTruckIdExtended = GetParamValueFromEntry<ulong>(entry, ParameterId.UnloadDetectParentTruckId17th),
            };

        public static UnloadDataLog EntryToUnloadDataLog(
            this DataLogEntry entry,
            uint previousDate, uint previousTime, uint previousMilliseconds)
        {
            UnloadDataLog unloadLog = new UnloadDataLog();

            // An entry lacking either date or time gets the previous timestamp plus the absolute
            // gap between its millisecond_offset (0 if null) and previousMilliseconds. For
            // example, previous 200 and offset 750 adds 550 ms, and offset 100 adds 100 ms, so the
            // result is never earlier than the previous time.
            unloadLog.UnloadLogDateTime =
                entry.date == null || entry.time == null
                ? UIntDateTimeConverter.GetDateTime(previousDate, previousTime)
                    .AddMilliseconds(Math.Abs((long)(entry.millisecond_offset ?? 0) - previousMilliseconds))
                : UIntDateTimeConverter.GetDateTime((uint)entry.date, (uint)entry.time);

            // The raw value is in thousandths; Convert.ToInt32 then rounds to the nearest whole
            // number, with ties going to the even one. For example, 12345 becomes 12.345 and then
            // 12, and 2500 becomes 2.5 and then 2.
            unloadLog.LastUnloadWeight =
                Convert.ToInt32(
                    GetParamValueFromEntry<float>(entry, ParameterId.UnloadDetectUnload)
                    / Math.Pow(10, 3));

            unloadLog.StartWeight =
                Convert.ToInt32(
                    GetParamValueFromEntry<int>(entry, ParameterId.UnloadDetectStartLoad)
                    / Math.Pow(10, 3));

            unloadLog.EndWeight =
                Convert.ToInt32(
                    GetParamValueFromEntry<int>(entry, ParameterId.UnloadDetectEndLoad)
                    / Math.Pow(10, 3));

            unloadLog.GpsHasLock = GetParamValueFromEntry<bool>(entry, ParameterId.UnloadDetectGpsFixFlag);

            // The stored long is scaled by 10^16, so 451234567890000000 becomes 45.123456789.
            unloadLog.GpsLatitude =
                GetParamValueFromEntry<long>(entry, ParameterId.UnloadDetectGpsLatitude)
                / Math.Pow(10, 16);

            unloadLog.GpsLongitude =
                GetParamValueFromEntry<long>(entry, ParameterId.UnloadDetectGpsLongitude)
                / Math.Pow(10, 16);

            // The raw value is divided by 10^9, so 2500000000 becomes 2.5.
            unloadLog.CalibrationFactor =
                GetParamValueFromEntry<uint>(entry, ParameterId.UnloadDetectScaleSlopeCalib1000ths)
                / Math.Pow(10, 9);

            // A missing name parameter yields an empty string rather than null.
            unloadLog.FieldName = GetParamValueFromEntry<string>(entry, ParameterId.UnloadDetectFieldName);
            unloadLog.CropName = GetParamValueFromEntry<string>(entry, ParameterId.UnloadDetectCropName);

            return unloadLog;
        }

        /// <summary>
        /// If several parameters share the id, the first in list order wins. The (T)(object) cast
        /// boxes the value and unboxes it as T, and this works only because each branch returns
        /// exactly the type it tested.
        /// </summary>
        static T GetParamValueFromEntry<T>(DataLogEntry entry, ParameterId parameterId)
        {
            var paramItem = entry.parameters.FirstOrDefault(p => p.paramID == ((uint)parameterId));
            if(typeof(T) == typeof(uint)) return (T)(object)(paramItem?.u32_value??0);
            if (typeof(T) == typeof(int))  return (T)(object)(paramItem?.s32_value??0);
            if (typeof(T) == typeof(ulong)) return (T)(object)(paramItem?.u64_value??0);
            if (typeof(T) == typeof(long)) return (T)(object)(paramItem?.s64_value??0);
            if (typeof(T) == typeof(float)) return (T)(object)(paramItem?.float_value??0);
            if (typeof(T) == typeof(string)) return (T)(object)(paramItem?.string_value??"");
            if (typeof(T) == typeof(bool)) return (T)(object)(paramItem?.bool_value??false);

            // Any type not tested above gets its default value, for example 0.0 for double or null
            // for a reference type.
            return default;
        }
    }
}
