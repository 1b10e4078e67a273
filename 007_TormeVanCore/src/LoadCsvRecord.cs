/*
 * Holds one load record for JSON with System.Text.Json, where each JsonPropertyName attribute sets
 * the snake_case key used in place of the property name. Every value is a string, including
 * weights, densities, coordinates and the deleted flag. Under default options, a JSON number or
 * boolean fails to deserialize into these properties, so incoming data must carry them as strings
 * and callers do any parsing.
 */
using System;
using System.Text.Json.Serialization;

namespace TormeVan.Core
{
    public class LoadCsvRecord
    {
        [JsonPropertyName("id")]
        public String Id            { set; get;}

        [JsonPropertyName("end_datetime")]                    
        public String EndDateTime   { set; get; }
        
        /// <summary>
        /// The attribute still applies to ExcelDateTimeString despite the blank line between them.
        /// </summary>
        [JsonPropertyName("excel_datetime_string")]

        public String ExcelDateTimeString   { set; get; }

        [JsonPropertyName("client_id")]                       
        public String ClientId              { set; get; }

        /// <summary>
        /// Several keys differ from their property by more than casing: client_name maps to Client,
        /// and the farm, field, truck, bin and crop name keys likewise drop the Name suffix.
        /// </summary>
        [JsonPropertyName("client_name")]
        public String Client            { set; get; }

        [JsonPropertyName("farm_id")]
        public String FarmId            { set; get; }

        [JsonPropertyName("farm_name")]
        public String Farm              { set; get; }

        [JsonPropertyName("field_id")]
        public String FieldId           { set; get; }

        [JsonPropertyName("field_name")]
        public String Field             { set; get; }

        [JsonPropertyName("truck_id")]
        public String TruckId           { set; get; }

        [JsonPropertyName("truck_name")]
        public String Truck             { set; get; }

        [JsonPropertyName("truckload_id")]                    
        public string TruckloadId       { set; get; }

        [JsonPropertyName("bin_id")]
        public String BinId             { set; get; }

        [JsonPropertyName("bin_name")]
        public String Bin               { set; get; }

        [JsonPropertyName("crop_id")]
        public String CropId            { set; get; }

        [JsonPropertyName("crop_name")]
        public String Crop              { set; get; }

        [JsonPropertyName("crop_density")] 
        public String CropDensity       { set; get; }

        [JsonPropertyName("crop_temperature")] 
        public String CropTemperature   { set; get; }

        [JsonPropertyName("crop_moisture")] 
        public String CropMoisture      { set; get; }

        [JsonPropertyName("weight_kg")]
        public String WeightKg          { set; get; }

        /// <summary>
        /// The key is the singular weight_in_selected_unit while the property is plural, so
        /// renaming either one changes the JSON contract.
        /// </summary>
        [JsonPropertyName("weight_in_selected_unit")]
        public String WeightInSelectedUnits     { set; get; }

        [JsonPropertyName("volume")]
        public string Volume          { set; get; }

        [JsonPropertyName("calibration_factor")] 
        public String CalibrationFactor { set; get; }

        [JsonPropertyName("coordinates")]
        public String Coordinates       { set; get; }

        [JsonPropertyName("deleted")]
        public String Deleted           { set; get; }

        /// <summary>
        /// String and string are the same type, so the mixed spelling across these properties
        /// changes nothing.
        /// </summary>
        [JsonPropertyName("cart_serial_number")]
        public string CartSerialNumber { set; get; }

    }
}
