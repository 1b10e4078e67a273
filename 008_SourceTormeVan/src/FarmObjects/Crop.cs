/*
 * Defines the crop record that is saved with protobuf and converted to and from the controller's
 * raw crop info. Each setter goes through Set and notifies only on a real change. The casts scale
 * density in thousandths and temperature and moisture in tenths. They map MoistureId by its
 * numeric value in both directions.
 */
using ProtoBuf;
using TormeVan.Farm.Common;
using TormeVan.Common;
using TormeVan.Common.Enums;
using TormeVan.Farm.FarmObjects.Raw;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// A crop with its test weight (Density, pounds per bushel), moisture (percent) and temperature
    /// (degrees Celsius).
    /// </summary>
    [ProtoContract]
    public class Crop : FarmObjectBase
    {
        private Guid _id;
        private ulong _deprecatedId;
        private string _name;
        private double _density;
        private double _moisture;
        private double _temperature;
        private MoistureId _moistureId;
        private DateTime _lastModifiedDate;

        [ProtoMember(1)]
        public Guid Id { get => _id; set => Set(ref _id, value); }

        /// <summary>
        /// The numeric id older data used before ids became Guids.
        /// </summary>
        [ProtoMember(2)]
        public ulong DeprecatedId { get => _deprecatedId; set => Set(ref _deprecatedId, value); }

        [ProtoMember(3)]
        public string Name { get => _name; set => Set(ref _name, value); }

        [ProtoMember(4)]
        public double Density { get => _density; set => Set(ref _density, value); }

        [ProtoMember(5)]
        public double Moisture { get => _moisture; set => Set(ref _moisture, value); }

        [ProtoMember(6)]
        public double Temperature { get => _temperature; set => Set(ref _temperature, value); }

        /// <summary>
        /// It is sent to the controller as its underlying number and cast back without a range
        /// check, so an unknown raw number becomes an unnamed enum value.
        /// </summary>
        [ProtoMember(7)]
        public MoistureId MoistureId { get => _moistureId; set => Set(ref _moistureId, value); }

        [ProtoMember(8)]
        public DateTime LastModifiedDate { get => _lastModifiedDate; set => Set(ref _lastModifiedDate, value); }

        public Crop ShallowCopy() => Copy<Crop>();

        /// <summary>
        /// Temperature uses a signed scale while density and moisture use unsigned ones, so only
        /// temperature can come back below zero. DeprecatedId and LastModifiedDate are not in the
        /// raw form and keep their defaults.
        /// </summary>
        public static explicit operator Crop(RawActiveCropInfo raw) => new Crop
        {
            Id = IdConverter.GetGuidFromIdAndExtended(raw.Id, raw.IdExtended),
            Name = raw.Name,
            Density = ControllerValueFormatter.UnscaleUlong1000ths(raw.Density1000ths),
            Temperature = ControllerValueFormatter.UnscaleInt10ths(raw.Temperature10ths),
            Moisture = ControllerValueFormatter.UnscaleUint10ths(raw.Moisture10ths),
            MoistureId = (MoistureId)raw.MoistureId,
        };

        public static explicit operator RawActiveCropInfo(Crop crop)
        {
            // Temperature is scaled inline: multiplied by 10, rounded and cast to int. For
            // example, 21.46 becomes 214.6 and then 215. Math.Round sends exact halves to the even
            // neighbour, so -3.25 becomes -32.5 and then -32.
            var raw = new RawActiveCropInfo
            {
                Name = crop.Name,
                Density1000ths = ControllerValueFormatter.RoundDoubleToUlong1000ths(crop.Density),
                Temperature10ths = (int)Math.Round(crop.Temperature * 10),
                Moisture10ths = ControllerValueFormatter.RoundDoubleToUInt10ths(crop.Moisture),
                MoistureId = (uint)crop.MoistureId,
            };
            IdConverter.SetIdAndExtendedFromGuid(crop.Id, out raw.Id, out raw.IdExtended);
            return raw;
        }
    }
}
