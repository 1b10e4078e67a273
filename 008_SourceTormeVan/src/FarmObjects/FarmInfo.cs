using System.Collections.ObjectModel;
using Common.Logging;
using ProtoBuf;
using TormeVan.Common;
using TormeVan.Common.Converters;

namespace TormeVan.Farm.FarmObjects
{
    /// <summary>
    /// All farm records of one cart: clients, farms, fields, crops, trucks, bins and moisture
    /// offsets, plus the records removed since (for syncing).
    /// </summary>
    [ProtoContract]
    public class FarmInfo
    {
        [ProtoMember(1)]
        public ObservableCollection<Client> Clients { get; set; } = new();

        [ProtoMember(2)]
        public ObservableCollection<Farm> Farms { get; set; } = new();

        [ProtoMember(3)]
        public ObservableCollection<Field> Fields { get; set; } = new();

        [ProtoMember(4)]
        public ObservableCollection<Crop> Crops { get; set; } = new();

        [ProtoMember(5)]
        public ObservableCollection<Truck> Trucks { get; set; } = new();

        [ProtoMember(6)]
        public ObservableCollection<Bin> Bins { get; set; } = new();

        [ProtoMember(7)]
        public ObservableCollection<MoistureOffset> Offsets { get; set; } = new();

        [ProtoMember(8)]
        public List<DeletedFarmObject> DeletedFarmObjects { get; set; } = new();

        /// <summary>
        /// The bin that stands for "off the farm" in transfers. It is not one of Bins.
        /// </summary>
        public Bin OutBin { get; } = new Bin { Id = EConstants.OutBinGuid, Name = EConstants.OUT_BIN_NAME };

        /// <summary>
        /// Adds the default client, farm, field, crop, truck, bin and offset where missing, so an
        /// unload always has records to point at.
        /// </summary>
        public FarmInfo WithDefaults()
        {
            AddIfMissing(Clients, c => c.Id, PredefinedFarmObjects.DefaultClient);
            AddIfMissing(Farms, f => f.Id, PredefinedFarmObjects.DefaultFarm);
            AddIfMissing(Fields, f => f.Id, PredefinedFarmObjects.DefaultField);
            AddIfMissing(Crops, c => c.Id, PredefinedFarmObjects.DefaultCrop);
            AddIfMissing(Trucks, t => t.Id, PredefinedFarmObjects.DefaultTruck);
            AddIfMissing(Bins, b => b.Id, PredefinedFarmObjects.DefaultBin);
            if (!Offsets.Any(o => o.CropId == EConstants.DefaultGuid && o.CartGuid == 0))
                Offsets.Add(PredefinedFarmObjects.DefaultOffset);
            UpdateParentReferences(null);
            return this;
        }

        public FarmInfo WithPredefinedCrops()
        {
            foreach (var crop in PredefinedFarmObjects.PredefinedCropList)
                AddIfMissing(Crops, c => c.Id, crop);
            return this;
        }

        /// <summary>
        /// Removes the record of that type and id and remembers the removal.
        /// </summary>
        public void RemoveFarmObject(FarmObjectType type, Guid id)
        {
            var removed = type switch
            {
                FarmObjectType.Client => RemoveById(Clients, c => c.Id, id),
                FarmObjectType.Farm => RemoveById(Farms, f => f.Id, id),
                FarmObjectType.Field => RemoveById(Fields, f => f.Id, id),
                FarmObjectType.Crop => RemoveById(Crops, c => c.Id, id),
                FarmObjectType.Truck => RemoveById(Trucks, t => t.Id, id),
                FarmObjectType.Bin => RemoveById(Bins, b => b.Id, id),
                FarmObjectType.Offset => RemoveById(Offsets, o => o.CropId, id),
                _ => false
            };
            if (removed)
                DeletedFarmObjects.Add(new DeletedFarmObject { Id = id, Type = type });
        }

        /// <summary>
        /// Links each farm to its client, each field to its farm and each compartment to its truck
        /// by the stored parent ids. Parents that are missing are logged.
        /// </summary>
        public void UpdateParentReferences(ILog logger)
        {
            foreach (var farm in Farms)
            {
                var client = Clients.FirstOrDefault(c => c.Id == farm.ParentId);
                if (client == null)
                    logger?.Warn($"Client {farm.ParentId} of farm {farm.Name} ({farm.Id}) not found");
                farm.SetParentClient(client ?? farm.ParentClient);
            }

            foreach (var field in Fields)
            {
                var farm = Farms.FirstOrDefault(f => f.Id == field.ParentId);
                if (farm == null)
                    logger?.Warn($"Farm {field.ParentId} of field {field.Name} ({field.Id}) not found");
                field.SetParentFarm(farm ?? field.ParentFarm);
            }

            foreach (var truck in Trucks)
                foreach (var compartment in truck.Compartments)
                    compartment.ParentTruck = truck;
            foreach (var truck in Trucks.Where(t => t.ParentId.HasValue))
            {
                truck.UpdateParentReference(this, logger);
                if (truck.ParentTruck?.Compartments.Contains(truck) == false)
                    truck.ParentTruck.Compartments.Add(truck);
            }
        }

        /// <summary>
        /// Works out how much each field, bin and truck holds from the unloads and transfers given:
        /// fields and trucks (current truckload only) add their unloads; bins add their unloads
        /// and the transfers in, and take away the transfers out. Volumes are in bushels at each
        /// unload's or transfer's test weight.
        /// </summary>
        public void UpdateAccumulatedWeights(IEnumerable<ILoad> unloads, IEnumerable<BinTransfer> transfers, IWeightConverter weightConverter)
        {
            var loads = unloads.ToList();
            var moves = transfers.ToList();
            double Bushels(ILoad l) => weightConverter.ConvertKgToBushels(l.Weight, l.CropDensity);
            double TransferBushels(BinTransfer t) => weightConverter.ConvertKgToBushels(t.Weight, t.Density);

            foreach (var field in Fields)
            {
                var fieldLoads = loads.Where(l => l.FieldId == field.Id).ToList();
                field.AccumulatedWeightKg = fieldLoads.Sum(l => l.Weight);
                field.AccumulatedVolumeBushels = fieldLoads.Sum(Bushels);
            }

            foreach (var bin in Bins)
            {
                var binLoads = loads.Where(l => l.BinId == bin.Id).ToList();
                var movesIn = moves.Where(t => t.DestinationBinId == bin.Id).ToList();
                var movesOut = moves.Where(t => t.SourceBinId == bin.Id).ToList();
                bin.AccumulatedWeightKg = binLoads.Sum(l => l.Weight) + movesIn.Sum(t => t.Weight) - movesOut.Sum(t => t.Weight);
                bin.AccumulatedVolumeBushels = binLoads.Sum(Bushels) + movesIn.Sum(TransferBushels) - movesOut.Sum(TransferBushels);
            }

            foreach (var truck in Trucks)
            {
                var truckLoads = loads.Where(l => l.TruckId == truck.Id && l.TruckloadId == truck.TruckloadId).ToList();
                truck.AccumulatedWeightKg = truckLoads.Sum(l => l.Weight);
                truck.AccumulatedVolumeBushels = truckLoads.Sum(Bushels);
            }

            foreach (var truck in Trucks.Where(t => t.Compartments.Count > 0))
                truck.RefreshParentTruckAccumulatedKg();
        }

        private static void AddIfMissing<T>(ObservableCollection<T> list, Func<T, Guid> id, T item)
        {
            if (!list.Any(existing => id(existing) == id(item)))
                list.Add(item);
        }

        private static bool RemoveById<T>(ObservableCollection<T> list, Func<T, Guid> id, Guid value)
        {
            var item = list.FirstOrDefault(existing => id(existing) == value);
            return item != null && list.Remove(item);
        }
    }
}
