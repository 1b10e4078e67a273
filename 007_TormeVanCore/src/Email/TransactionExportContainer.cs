/*
 * Defines the JSON shape of a transaction export: one container that carries lists of unload and
 * transfer records, the unit settings, an email address, an SSID string and the cart serial.
 * System.Text.Json writes each property under the snake_case key in its JsonPropertyName
 * attribute. Renaming a C# property therefore leaves the JSON unchanged, but editing an attribute
 * string changes the output key.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace TormeVan.Core.Email
{
    public class TransactionExportContainer
    {
        [JsonPropertyName("unloads")] public List<LoadCsvRecord> Unloads { get; set; }
        [JsonPropertyName("transfers")] public List<TransferCsvRecord> Transfers { get; set; }
        [JsonPropertyName("units")] public TransactionExportUnits TransactionExportUnits { get; set; }
        [JsonPropertyName("email")] public string Email { get; set; }
        [JsonPropertyName("ssid")] public string Ssid { get; set; }
        [JsonPropertyName("cart_serial")] public string CartSerial { get; set; }
    }

    /// <summary>
    /// Each unit choice is written as a bare int rather than a name, so the numbers themselves are
    /// what any reader of the JSON must interpret.
    /// </summary>
    public class TransactionExportUnits
    {
        [JsonPropertyName("area_unit")] public int AreaUnit { get; set; }
        [JsonPropertyName("density_unit")] public int DensityUnit { get; set; }
        [JsonPropertyName("temperature_unit")] public int TemperatureUnit { get; set; }
        [JsonPropertyName("unit_of_measurement_type")] public int UnitOfMeasurementType { get; set; }
        [JsonPropertyName("volume_unit")] public int VolumeUnit { get; set; }
        [JsonPropertyName("weight_unit")] public int WeightUnit { get; set; }
    }

    /// <summary>
    /// Every field is a string, including weights, volume, density and the deleted flag, so any
    /// number or flag formatting must be done before assignment.
    /// </summary>
    public class TransferCsvRecord
    {
        [JsonPropertyName("id")] 
        public string Id { get; set; }
        /// <summary>
        /// The C# name DateTime does not match its key transfer_date; likewise Crop maps to
        /// crop_name and Density to crop_density.
        /// </summary>
        [JsonPropertyName("transfer_date")] 
        public string DateTime { get; set; }
        [JsonPropertyName("excel_datetime")] 
        public string ExcelDateTime { get; set; }
        [JsonPropertyName("weight_kg")] 
        public string WeightKg { get; set; }
        [JsonPropertyName("weight_in_selected_unit")]
        public string WeightInSelectedUnits { get; set; }
        [JsonPropertyName("volume")]
        public string Volume { get; set; }
        [JsonPropertyName("source_id")]
        public string SourceId { get; set; }
        [JsonPropertyName("source")]
        public string Source { get; set; }
        [JsonPropertyName("destination_id")]
        public string DestinationId { get; set; }
        [JsonPropertyName("destination")]
        public string Destination { get; set; }
        [JsonPropertyName("crop_id")]
        public string CropId { get; set; }
        [JsonPropertyName("crop_name")]
        public string Crop { get; set; }
        [JsonPropertyName("crop_density")]
        public string Density { get; set; }
        [JsonPropertyName("deleted")]
        public string Deleted { get; set; }
        [JsonPropertyName("cart_serial_number")]
        public string CartSerialNumber { get; set; }
    }
}
