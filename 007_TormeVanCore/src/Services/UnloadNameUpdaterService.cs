using System.Collections.ObjectModel;
using TormeVan.Common;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Core.Services;

/// <summary>
/// Resolves display names on grain-cart unload records from FarmInfo, and replaces deprecated v2
/// numeric IDs with current IDs when a match is found.
/// </summary>
public class UnloadNameUpdaterService : IUnloadNameUpdaterService
{
    /// <summary>
    /// Records are changed in place, and the same sequence is returned. Null entries are skipped. A
    /// null farmInfo leaves every name unset.
    /// </summary>
    public IEnumerable<ILoad> AddNamesToUnloads(IEnumerable<ILoad> unloads, FarmInfo? farmInfo)
    {
        var cropLookup = new Dictionary<Guid, string>();
        var fieldLoookup = new Dictionary<Guid, string>();
        // Keyed by Guid? because an unload may carry no truck or compartment ID.
        var truckLoookup = new Dictionary<Guid?, Truck>(); // trucks or compartments can be null Id
        var binLookup = new Dictionary<Guid, string>();

        // Each lookup cache lives only for this call, so a crop, field, truck or bin is searched
        // in farmInfo at most once per ID.
        foreach (var unload in unloads.ToList())
        {
            if (unload == null) continue;

            SetCropName(unload, farmInfo, cropLookup);
            SetFieldName(unload, farmInfo, fieldLoookup);
            SetTruckName(unload, farmInfo, truckLoookup);
            SetBinName(unload, farmInfo, binLookup);
        }

        return unloads;
    }

    private void SetCropName(ILoad unload, FarmInfo? farmInfo, Dictionary<Guid, string> cropLookup)
    {
        /* V3 Crop Id */
        if (cropLookup.TryGetValue(unload.CropId, out var cropName))
        {
            unload.CropName = cropName;
            return;
        }

        var v3Crop = farmInfo?.Crops?.FirstOrDefault(c => c.Id == unload.CropId);
        if (v3Crop != null)
        {
            cropLookup.Add(v3Crop.Id, v3Crop.Name);
            unload.CropName = v3Crop.Name;
            return;
        }

        /* V2 Crop Uint64 Id */
        IdConverter.SetIdAndExtendedFromGuid(unload.CropId, out ulong cropDeprecatedId, out _);
        // Checks DeprecatedId > 0 so that a zero decoded from a v3 Guid never matches an item that
        // has no deprecated ID.
        var v2Crop = farmInfo?.Crops?.FirstOrDefault(c =>
        {
            return c.DeprecatedId > 0 && c.DeprecatedId == cropDeprecatedId;
        });

        if (v2Crop != null)
        {
            /* v2 Crop Uint64 Ids were left in the Load during v2 -> v3 migration, so we can do an actual
             * Id swap, rather than a name lookup. */
            unload.CropName = v2Crop.Name;
            // The ID is swapped after the name is set. A v2 hit is not cached, so each later
            // unload with the same old ID runs the linear search again.
            unload.CropId = v2Crop.Id;
        }
    }

    private void SetFieldName(ILoad unload, FarmInfo? farmInfo, Dictionary<Guid, string> fieldLookup)
    {
        /* V3 Field Id */
        if (fieldLookup.TryGetValue(unload.FieldId, out var fieldName))
        {
            unload.FieldName = fieldName;
            return;
        }

        var v3Field = farmInfo?.Fields?.FirstOrDefault(f => f.Id == unload.FieldId);
        if (v3Field != null)
        {
            fieldLookup.Add(v3Field.Id, v3Field.Name);
            unload.FieldName = v3Field.Name;
            return;
        }

        /* V2 Field Uint64 Id */
        IdConverter.SetIdAndExtendedFromGuid(unload.FieldId, out ulong fieldDeprecatedId, out _);
        var v2Field = farmInfo?.Fields?.FirstOrDefault(f =>
        {
            return f.DeprecatedId > 0 && f.DeprecatedId == fieldDeprecatedId;
        });

        if (v2Field != null)
        {
            /* v2 Unloads + Transfers have uint64 Ids that weren't migrated to v3 Id format, we can swap them in. */
            unload.FieldName = v2Field.Name;
            unload.FieldId = v2Field.Id;
        }
    }

    private void SetTruckName(ILoad unload, FarmInfo? farmInfo, Dictionary<Guid?, Truck> truckLookup)
    {
        /* V3 Truck and Compartment Id */
        // The truck or compartment itself is cached, so a later unload that hits the cache gets
        // the same compartment and parent fields.
        if (!truckLookup.TryGetValue(unload.TruckId, out var v3Truck))
        {
            // Searches top-level trucks and their compartments together, so an unload may point at
            // either. A truck with null Compartments adds nothing.
            v3Truck = farmInfo?.Trucks?.Union(farmInfo.Trucks?.SelectMany(t => 
                t.Compartments ?? new ObservableCollection<Truck>()) ?? Array.Empty<Truck>())
                    .FirstOrDefault(t => t.Id == unload.TruckId);
            if (v3Truck != null)
                truckLookup.Add(v3Truck.Id, v3Truck);
        }

        if (v3Truck != null)
        {
            // A compartment has a ParentId that differs from its own ID. A truck whose ParentId is
            // null or equal to its own ID is treated as a whole truck.
            if (v3Truck.ParentId is not null && v3Truck.ParentId != v3Truck.Id)
            {
                unload.TruckName = v3Truck.Name;
                unload.CompartmentName = v3Truck.Name;
                unload.ParentTruckId = v3Truck.ParentId;
                // Falls back to the compartment's own name when the parent object is not attached.
                unload.ParentTruckName = v3Truck.ParentTruck?.Name ?? v3Truck.Name;
                return;
            }

            unload.TruckName = v3Truck.Name;
            return;
        }

        /* V2 Truck Uint64 Id */
        IdConverter.SetIdAndExtendedFromGuid(unload.TruckId, out ulong truckDeprecatedId, out _);
        var v2Truck = farmInfo?.Trucks?.FirstOrDefault(t =>
        {
            return t.DeprecatedId > 0 && t.DeprecatedId == truckDeprecatedId;
        });

        if (v2Truck != null)
        {
            /* v2 Unloads + Transfers have uint64 Ids that weren't migrated to v3 Id format, we can swap them in. */
            unload.TruckName = v2Truck.Name;
            unload.TruckId = v2Truck.Id;
        }
    }

    private void SetBinName(ILoad unload, FarmInfo? farmInfo, Dictionary<Guid, string> binLookup)
    {
        /* V3 BinId */
        if (binLookup.TryGetValue(unload.BinId, out var binName))
        {
            unload.BinName = binName;
            return;
        }

        var v3Bin = farmInfo?.Bins?.FirstOrDefault(b => b.Id == unload.BinId);
        if (v3Bin != null)
        {
            binLookup.Add(v3Bin.Id, v3Bin.Name);
            unload.BinName = v3Bin.Name;
            return;
        }

        /* V2 Bin Uint64 Id */
        IdConverter.SetIdAndExtendedFromGuid(unload.BinId, out ulong binDeprecatedId, out _);
        var v2Bin = farmInfo?.Bins?.FirstOrDefault(b =>
        {
            return b.DeprecatedId > 0 && b.DeprecatedId == binDeprecatedId;
        });

        if (v2Bin != null)
        {
            /* v2 Unloads + Transfers have uint64 Ids that weren't migrated to v3 Id format, we can swap them in. */
            unload.BinName = v2Bin.Name;
            unload.BinId = v2Bin.Id;
        }
    }
}
