/*
 * Holds one unload record whose properties map to snake_case JSON names through Newtonsoft
 * attributes, so serialized logs use keys such as unload_log_datetime and start_weight instead of
 * the C# property names.
 */
using Newtonsoft.Json;

namespace TormeVan.Common.RawReadings;

public class UnloadDataLog
{
    [JsonProperty("unload_log_datetime")]
    public DateTime UnloadLogDateTime { get; set; }

    [JsonProperty("last_unload_weight")]
    public int LastUnloadWeight { get; set; }

    [JsonProperty("start_weight")]
    public int StartWeight { get; set; }

    [JsonProperty("end_weight")]
    public int EndWeight { get; set; }

    [JsonProperty("gps_has_lock")]
    public bool GpsHasLock { get; set; }

    [JsonProperty("latitude")]
    public double GpsLatitude { get; set; }

    [JsonProperty("longitude")]
    public double GpsLongitude { get; set; }

    [JsonProperty("calibration_factor")]
    public double CalibrationFactor { get; set; }

    /// <summary>
    /// Newtonsoft leaves a property at its default when its key is absent from the JSON, so these
    /// strings come back null.
    /// </summary>
    [JsonProperty("field_name")]
    public string FieldName { get; set; }

    [JsonProperty("crop_name")]
    public string CropName { get; set; }
}
