/*
 * Builds the transaction report that the cloud mails out. SendReport reads the selected cart's
 * serial from the saved properties and takes the viewable unloads, narrowed by the filter when one
 * is given. It turns each unload and each transfer into a text record and posts the records, along
 * with the user's unit choices, through the cloud report service. ValidateEmail is separate from
 * sending: SendReport does not call it, so a caller checks the address first.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using TormeVan.Common;
using TormeVan.Common.SavedProperties;
using TormeVan.Core.DataModels;
using TormeVan.Core.Master;
using TormeVan.Core.Services;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Core.Email
{
    /// <summary>
    /// Sends a report of the unloads (as the filter selects them) and the transfers to an email
    /// address through the cloud, which mails it.
    /// </summary>
    public class ReportSender : IReportSender
    {
        private static readonly Regex EmailPattern = new(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private readonly ICloudReportRestService _cloudReportRestService;
        private readonly IFarmObjectFilterService _farmObjectFilterService;
        private readonly IUnitSettings _unitSettings;

        public ReportSender(ICloudReportRestService cloudReportRestService, IFarmObjectFilterService farmObjectFilterService, IUnitSettings unitSettings)
        {
            _cloudReportRestService = cloudReportRestService;
            _farmObjectFilterService = farmObjectFilterService;
            _unitSettings = unitSettings;
        }

        public bool ValidateEmail(string emailAddress) => !string.IsNullOrWhiteSpace(emailAddress) && EmailPattern.IsMatch(emailAddress.Trim());

        public async Task SendReport(string toAddress, IDataManager dataManager, FarmInfoFilter filter, IVelmezoSavedProperties savedProperties)
        {
            // An empty serial is used when the selected cart guid has no entry, so a missing cart
            // still produces a report.
            var cartSerial = savedProperties.CartIds.TryGetValue(savedProperties.SelectedCartGuid, out var cart) ? cart.CartSerialNumber : string.Empty;
            // The filter narrows only the unloads; every viewable transfer is always included.
            var unloads = filter == null ? dataManager.ViewableUnloads : _farmObjectFilterService.FilterILoads(dataManager.ViewableUnloads, dataManager.FarmInfo, filter);
            await _cloudReportRestService.Send(new TransactionExportContainer
            {
                Email = toAddress.Trim(),
                CartSerial = cartSerial,
                Unloads = unloads.Select(u => ToRecord(u, dataManager.FarmInfo, cartSerial)).ToList(),
                Transfers = dataManager.ViewableTransfers.Select(t => ToRecord(t, cartSerial)).ToList(),
                TransactionExportUnits = new TransactionExportUnits
                {
                    AreaUnit = (int)_unitSettings.AreaUnit,
                    DensityUnit = (int)_unitSettings.DensityUnit,
                    TemperatureUnit = (int)_unitSettings.TemperatureUnit,
                    VolumeUnit = (int)_unitSettings.VolumeUnit,
                    WeightUnit = (int)_unitSettings.WeightUnit,
                },
            });
        }

        /// <summary>
        /// The invariant culture always writes a '.' decimal point (1.5 stays "1.5", never "1,5").
        /// That keeps the comma in Coordinates as the only separator between latitude and
        /// longitude.
        /// </summary>
        private static string Text(double value) => value.ToString(CultureInfo.InvariantCulture);

        private static LoadCsvRecord ToRecord(ILoad unload, FarmInfo farmInfo, string cartSerial)
        {
            // Client and farm are not stored on the unload. They are found by walking up the
            // hierarchy: field, then its parent farm, then that farm's parent client. If any link
            // is missing, the levels above it come out null.
            var field = farmInfo?.Fields?.FirstOrDefault(f => f.Id == unload.FieldId);
            var farm = farmInfo?.Farms?.FirstOrDefault(f => f.Id == field?.ParentId);
            var client = farmInfo?.Clients?.FirstOrDefault(c => c.Id == farm?.ParentId);
            // Each date is written twice: as an ISO 8601 round-trip string and as an OLE
            // Automation day number (noon on 1 Jan 1900 gives 2.5).
            return new LoadCsvRecord
            {
                Id = unload.Id.ToString(),
                EndDateTime = unload.EndDateTime.ToString("o", CultureInfo.InvariantCulture),
                ExcelDateTimeString = Text(unload.EndDateTime.ToOADate()),
                ClientId = client?.Id.ToString(),
                Client = client?.Name,
                FarmId = farm?.Id.ToString(),
                Farm = farm?.Name,
                FieldId = unload.FieldId.ToString(),
                Field = unload.FieldName,
                TruckId = unload.TruckId.ToString(),
                Truck = unload.TruckName,
                TruckloadId = unload.TruckloadId.ToString(),
                BinId = unload.BinId.ToString(),
                Bin = unload.BinName,
                CropId = unload.CropId.ToString(),
                Crop = unload.CropName,
                CropDensity = Text(unload.CropDensity),
                CropTemperature = Text(unload.CropTemperature),
                CropMoisture = Text(unload.CropMoisture),
                WeightKg = Text(unload.Weight),
                WeightInSelectedUnits = Text(unload.WeightInSelectedUnits),
                Volume = Text(unload.VolumeInSelectedUnits),
                CalibrationFactor = Text(unload.CalibrationFactor),
                Coordinates = $"{Text(unload.Latitude)},{Text(unload.Longitude)}",
                Deleted = unload.Deleted.ToString(),
                CartSerialNumber = cartSerial,
            };
        }

        /// <summary>
        /// Mirrors the unload mapping, with the same invariant number and date formatting, but has
        /// no client, farm or field lookup.
        /// </summary>
        private static TransferCsvRecord ToRecord(BinTransfer transfer, string cartSerial) => new()
        {
            Id = transfer.Id.ToString(),
            DateTime = transfer.DateTime.ToString("o", CultureInfo.InvariantCulture),
            ExcelDateTime = Text(transfer.DateTime.ToOADate()),
            WeightKg = Text(transfer.Weight),
            SourceId = transfer.SourceBinId.ToString(),
            Source = transfer.SourceName,
            DestinationId = transfer.DestinationBinId.ToString(),
            Destination = transfer.DestinationName,
            CropId = transfer.CropId.ToString(),
            Crop = transfer.CropName,
            Density = Text(transfer.Density),
            Deleted = transfer.Deleted.ToString(),
            CartSerialNumber = cartSerial,
        };
    }
}
