/*
 * Holds the data container the controller has open and converts it to and from the controller's
 * raw form. The constructor that takes raw info writes the backing fields directly, so no change
 * notifications fire while the object is built. The open time goes to the controller as separate
 * date and time integers and is joined back into one DateTime on the way in.
 */
using ProtoBuf;
using TormeVan.Farm.Common;
using TormeVan.Common;
using TormeVan.Farm.FarmObjects.Raw;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// The season's data container the controller is filling, named and dated when opened.
    /// </summary>
    [ProtoContract]
    public class ControllerActiveDataContainer : FarmObjectBase
    {
        private Guid _id;
        private string _name;
        private DateTime _openDateTime;

        public ControllerActiveDataContainer()
        {
        }

        public ControllerActiveDataContainer(RawActiveDataContainerInfo raw)
        {
            // The raw id pair is merged into one Guid; the cast to raw info splits it again
            // through IdConverter.
            _id = IdConverter.GetGuidFromIdAndExtended(raw.Id, raw.IdExtended);
            _name = raw.Name;
            // The date and the time arrive as two unsigned values and are combined into one
            // DateTime.
            _openDateTime = UIntDateTimeConverter.GetDateTime(raw.OpenDate, raw.OpenTime);
        }

        [ProtoMember(1)]
        public Guid Id { get => _id; set => Set(ref _id, value); }

        [ProtoMember(2)]
        public string Name { get => _name; set => Set(ref _name, value); }

        [ProtoMember(3)]
        public DateTime OpenDateTime { get => _openDateTime; set => Set(ref _openDateTime, value); }

        public ControllerActiveDataContainer ShallowCopy() => Copy<ControllerActiveDataContainer>();

        public static explicit operator ControllerActiveDataContainer(RawActiveDataContainerInfo raw) => new(raw);

        public static explicit operator RawActiveDataContainerInfo(ControllerActiveDataContainer container)
        {
            var raw = new RawActiveDataContainerInfo
            {
                Name = container.Name,
                OpenDate = UIntDateTimeConverter.GetUintDate(container.OpenDateTime),
                OpenTime = UIntDateTimeConverter.GetUintTime(container.OpenDateTime),
            };
            IdConverter.SetIdAndExtendedFromGuid(container.Id, out raw.Id, out raw.IdExtended);
            return raw;
        }
    }
}
