using System.ComponentModel;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// One unload from the cart: what was unloaded, where to, and the crop it was. Weights are in
    /// kg, density in pounds per bushel, moisture and offset in percent, temperature in degrees
    /// Celsius.
    /// </summary>
    public interface ILoad : INotifyPropertyChanged
    {
        Guid Id { get; set; }
        double Weight { get; set; }
        string WeightString { get; }
        DateTime StartDateTime { get; set; }
        DateTime EndDateTime { get; set; }
        DateTime LastModifiedDate { get; set; }
        bool Deleted { get; set; }

        Guid CropId { get; set; }
        string CropName { get; set; }
        double CropDensity { get; set; }
        double CropMoisture { get; set; }
        double CropTemperature { get; set; }
        double Offset { get; set; }

        Guid FieldId { get; set; }
        string FieldName { get; set; }
        Guid BinId { get; set; }
        string BinName { get; set; }

        Guid TruckId { get; set; }
        string TruckName { get; set; }
        Guid TruckloadId { get; set; }
        Guid? ParentTruckId { get; set; }
        string ParentTruckName { get; set; }
        Guid? ParentTruckloadId { get; set; }
        string CompartmentName { get; set; }

        double Latitude { get; set; }
        double Longitude { get; set; }
        double CalibrationFactor { get; set; }

        /// <summary>
        /// Set once the load's old numeric ids have been turned into Guids.
        /// </summary>
        bool GuidConversionDone { get; set; }

        /// <summary>
        /// Which unloads file holds the load, and where in it; -1 when not known. Not stored.
        /// </summary>
        int FileIndex { get; set; }
        int Index { get; set; }

        double WeightInSelectedUnits { get; }
        double VolumeInSelectedUnits { get; }

        ILoad ShallowCopy();
    }
}
