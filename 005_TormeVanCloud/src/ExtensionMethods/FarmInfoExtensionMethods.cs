using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using TormeVan.Cloud.Models;
using TormeVan.Cloud.Responses;
using TormeVan.Common;
using TormeVan.Farm.FarmObjects;
using Client = TormeVan.Cloud.Models.Client;
using Field = TormeVan.Cloud.Models.Field;
using Bin = TormeVan.Cloud.Models.Bin;
using Truck = TormeVan.Cloud.Models.Truck;
using Crop = TormeVan.Cloud.Models.Crop;
using MoistureOffset = TormeVan.Cloud.Models.MoistureOffset;
using DeletedFarmObject = TormeVan.Cloud.Models.DeletedFarmObject;

namespace TormeVan.Cloud.ExtensionMethods;

public static class FarmInfoExtensionMethods
{
    /// <summary>
    /// Converts a list of farm objects from the local store to cloud objects.
    /// </summary>
    /// <param name="clients"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static IEnumerable<Client> ToCloudClients(this IList<Farm.FarmObjects.Client> clients)
    {
        ArgumentNullException.ThrowIfNull(clients);
        
        // AsParallel without AsOrdered does not keep the input order. Records with an empty Id are
        // dropped before conversion.
        return clients.AsParallel()
            .Where(client => client.Id != Guid.Empty)
            .Select(client => new Client(true)
                {Id = client.Id, Name = client.Name, LastModifiedDate = client.LastModifiedDate});
    }

    public static IEnumerable<Models.Farm> ToCloudFarms(this IEnumerable<Farm.FarmObjects.Farm> farms)
    {
        // A null source gives a null result, not an empty sequence, so callers must check for
        // null.
        return farms?.AsParallel()
            .Where(farm => farm.Id != Guid.Empty)
            .Select(farm => new Models.Farm(true)
                {Id = farm.Id, Name = farm.Name, ClientId = farm.ParentId, LastModifiedDate = farm.LastModifiedDate});
    }
    
    public static IEnumerable<Field> ToCloudFields(this IEnumerable<Farm.FarmObjects.Field> fields)
    {
        return fields?.AsParallel()
            .Where(field => field.Id != Guid.Empty)
            .Select(field => new Field(true)
            {
                Id = field.Id, Name = field.Name, FarmId = field.ParentId, Area = field.Area.Acres,
                LastModifiedDate = field.LastModifiedDate
            });
    }

    public static IEnumerable<Bin> ToCloudBins(this IEnumerable<Farm.FarmObjects.Bin> bins)
    {
        return bins?.AsParallel()
            .Where(bin => bin.Id != Guid.Empty)
            .Select(bin => new Bin(true)
                {Id = bin.Id, Name = bin.Name, VolumeCapacity = bin.VolumeCapacityBushels, LastModifiedDate = bin.LastModifiedDate});
    }

    public static IEnumerable<Truck> ToCloudTrucks(this IEnumerable<Farm.FarmObjects.Truck> trucks)
    {
        // trucks is enumerated here and again below. A null list logs an empty set.
        Console.WriteLine($"[PusherService]><<><>< TruckloadIDs being sent to Cloud: {string.Join(">< ", trucks?.Select(t => t.TruckloadId) ?? Enumerable.Empty<Guid>())}");
        return trucks?.AsParallel()
            .Where(truck => truck.Id != Guid.Empty)
            .Select(truck => new Truck(true)
            {
                Id = truck.Id,
                Name = truck.Name,
                WeightCapacity = truck.WeightCapacityKg,
                WeightAlarm1 = truck.WeightAlarm1Kg,
                WeightAlarm2 = truck.WeightAlarm2Kg,
                WeightAlarm3 = truck.WeightAlarm3Kg,
                WeightAlarm4 = truck.WeightAlarm4Kg,
                LastModifiedDate = truck.LastModifiedDate,
                ActiveTruckloadId = truck.TruckloadId,
                ParentId = truck.ParentId
            });
    }

    public static IEnumerable<Crop> ToCloudCrops(this IEnumerable<Farm.FarmObjects.Crop> crops)
    {
        return crops?.AsParallel()
            .Where(crop => crop.Id != Guid.Empty)
            .Select(crop => new Crop(true)
            {
                Id = crop.Id,
                Name = crop.Name,
                Density = crop.Density,
                Moisture = crop.Moisture,
                Temperature = crop.Temperature,
                LastModifiedDate = crop.LastModifiedDate
            });
    }

    public static IEnumerable<MoistureOffset> ToCloudOffsets(this IEnumerable<Farm.FarmObjects.MoistureOffset> offsets)
    {
        return offsets?.AsParallel()
            .Where(o => o.CropId != Guid.Empty)
            .Select(o => new MoistureOffset(true)
            {
                Id = o.CropId,
                Offset = o.Offset,
                LastModifiedDate = o.LastModifiedDate
            });
    }

    public static IEnumerable<DeletedFarmObject> ToCloudDeletedFarmObjects(this IEnumerable<Farm.FarmObjects.DeletedFarmObject> deletedFarmObjects)
    {
        // Types not listed in the switch, including MoistureOffset, become null entries in the
        // result, not skipped ones.
        return deletedFarmObjects?
            .Select(d => d.Type switch
            {
                FarmObjectType.Crop => new DeletedFarmObject { Id = d.Id, Type = "crop"},
                FarmObjectType.Field => new DeletedFarmObject { Id = d.Id, Type = "field"},
                FarmObjectType.Truck => new DeletedFarmObject { Id = d.Id, Type = "truck"},
                FarmObjectType.Bin => new DeletedFarmObject { Id = d.Id, Type = "bin"},
                FarmObjectType.Farm => new DeletedFarmObject { Id = d.Id, Type = "farm"},
                FarmObjectType.Client => new DeletedFarmObject { Id = d.Id, Type = "client"},
                _ => null
            });
    }
    
    public static Farm.FarmObjects.Truck FromCloudTruck(this Models.Truck truck)
    {
        // truck must not be null. Its properties are read with no check.
        return new Farm.FarmObjects.Truck
        {
            Id = truck.Id,
            Name = truck.Name,
            WeightCapacityKg = truck.WeightCapacity,
            WeightAlarm1Kg = truck.WeightAlarm1,
            WeightAlarm2Kg = truck.WeightAlarm2,
            WeightAlarm3Kg = truck.WeightAlarm3,
            WeightAlarm4Kg = truck.WeightAlarm4,
            LastModifiedDate = truck.LastModifiedDate,
            ParentId = truck.ParentId,
            TruckloadId = truck.ActiveTruckloadId,
            Compartments = truck.Compartments?.Count > 0
                ? new System.Collections.ObjectModel.ObservableCollection<Farm.FarmObjects.Truck>(truck.Compartments.OrderBy(c => c.Name).Select(c => new Farm.FarmObjects.Truck
                {
                    Id = c.Id,
                    Name = c.Name,
                    WeightCapacityKg = c.WeightCapacity,
                    WeightAlarm1Kg = c.WeightAlarm1,
                    WeightAlarm2Kg = c.WeightAlarm2,
                    WeightAlarm3Kg = c.WeightAlarm3,
                    WeightAlarm4Kg = c.WeightAlarm4,
                    LastModifiedDate = c.LastModifiedDate,
                    ParentId = c.ParentId,
                    TruckloadId = c.ActiveTruckloadId
                }))
                : new()
        };
    }

    public static IEnumerable<Models.Client> WithoutDefault(this IEnumerable<Models.Client> clients)
    {
        // The default record is kept local only and never sent to the cloud.
        return clients.Where(c => c.Id != EConstants.DefaultGuid);
    }

    public static IEnumerable<Models.Farm> WithoutDefault(this IEnumerable<Models.Farm> farms)
    {
        return farms.Where(f => f.Id != EConstants.DefaultGuid);
    }

    public static IEnumerable<Field> WithoutDefault(this IEnumerable<Field> fields)
    {
        return fields.Where(f => f.Id != EConstants.DefaultGuid);
    }

    public static IEnumerable<Truck> WithoutDefault(this IEnumerable<Truck> trucks)
    {
        return trucks.Where(t => t.Id != EConstants.DefaultGuid);
    }

    public static IEnumerable<Bin> WithoutDefault(this IEnumerable<Bin> bins)
    {
        return bins.Where(b => b.Id != EConstants.DefaultGuid);
    }

    public static IEnumerable<Crop> WithoutDefault(this IEnumerable<Crop> crops)
    {
        // Predefined crops and the default Id are never sent. The Id set is rebuilt for every
        // crop, so the cost grows with list size times predefined count.
        return crops.Where(c => 
            !PredefinedFarmObjects.PredefinedCropList
                .Select(cr => cr.Id)
                .Union([EConstants.DefaultGuid])
                .Contains(c.Id));
    }
    
    /// <summary>
    /// Finds the local objects that need to be synced to the cloud.  Usually you want to use this for data collection objects
    /// such as harvest sessions.
    /// This compares local objects to Cloud Checksum Object
    /// If there is no cloud record of the object, it is considered new and it syncs.
    /// If there is a cloud record, but it doesn't match, it syncs.
    /// </summary>
    /// <param name="localObjects"></param>
    /// <param name="cloudChecksums"></param>
    /// <param name="lastSyncedDateTime"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static IEnumerable<T> FindLocalObjectsToBeSyncedToCloud<T>(this IEnumerable<T> localObjects,
        List<ChecksumDetail> cloudChecksums, DateTime lastSyncedDateTime) where T : CloudObjectBase
    {
        if (localObjects is null)
            yield break;

        // Count() walks the whole sequence once here, and the filter below walks it again, so a
        // lazy source is enumerated twice.
        Console.WriteLine($"[PusherService] Found {localObjects.Count()} local objects.");

        // Only process objects that are newer than last sync
        var candidates = localObjects.Where(lo => lo.LastModifiedDate.Equals(DateTime.MinValue) || lo.LastModifiedDate >= lastSyncedDateTime);

        // If there are no cloud checksums to compare, just yield processed local objects and return
        if (cloudChecksums == null || cloudChecksums.Count == 0)
        {
            foreach (var obj in candidates)
                yield return obj;
            yield break;
        }

        // ToDictionary throws ArgumentException if the cloud sends the same Id twice, and that
        // happens on first enumeration, not when this method is called.
        var cloudIds = new HashSet<Guid>(cloudChecksums.Select(c => c.Id));
        var checksumLookup = cloudChecksums.ToDictionary(x => x.Id, x => x.Checksum);
        var lastModifiedLookup = cloudChecksums.ToDictionary(x => x.Id, x => x.LastModified);

        foreach (var obj in candidates)
        {
            Console.WriteLine($"[PusherService]^^^^^^ localObject: {obj.Checksum}: {obj.LastModifiedDate}: {obj.Id}");

            // If object doesn't exist in cloud, it's new – sync it
            if (!cloudIds.Contains(obj.Id))
            {
                yield return obj;
                continue;
            }

            // If cloud has this object but checksum/ lastModified differs, queue for sync
            if (checksumLookup.TryGetValue(obj.Id, out var cloudChecksum) && !obj.Checksum.Equals(cloudChecksum) &&
                lastModifiedLookup.TryGetValue(obj.Id, out var cloudModified) && obj.LastModifiedDate > cloudModified)
            {
                yield return obj;
            }
        }
    }

    /// <summary>
    /// Finds the cloud objects that need to be synced to the local store.  This is normally used for objects such
    /// as farms, fields, trucks, bins, and crops.
    /// This compares Cloud Channel Objects to Local Objects.
    /// If the cloud object doesn't exist locally, it is marked for sync.
    /// If there is a Checksum difference, it is marked for sync.
    /// </summary>
    /// <param name="objects"></param>
    /// <param name="cloudChecksums"></param>
    /// <param name="deleted"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static IEnumerable<Guid> FindCloudIdsToBeSyncedWithLocal<T>(this IEnumerable<T> objects,
        List<ChecksumDetail> cloudChecksums, List<Guid> deleted = null) where T : CloudObjectBase
    {
        // With no cloud checksums, nothing is requested. An empty cloud list never triggers a
        // pull.
        if (cloudChecksums is null || cloudChecksums.Count == 0)
            yield break;

        var deletedSet = deleted?.ToHashSet() ?? new HashSet<Guid>();
        var localObjects = objects?.ToList() ?? new List<T>();
        var localIds = new HashSet<Guid>(localObjects.Select(o => o.Id));
        // A duplicate local Id throws here, so callers must pass objects with distinct Ids.
        var localLookup = localObjects.ToDictionary(o => o.Id);

        // Ids listed in deleted are never requested from the cloud, even when no local copy
        // exists.
        foreach (var cloudChecksum in cloudChecksums.Where(c => !deletedSet.Contains(c.Id)))
        {
            // If object doesn't exist locally, queue for sync
            if (!localIds.Contains(cloudChecksum.Id))
            {
                yield return cloudChecksum.Id;
                continue;
            }

            // If local object exists but checksum/ lastModified differs, queue for sync
            if (localLookup.TryGetValue(cloudChecksum.Id, out var localObj) && !cloudChecksum.Checksum.Equals(localObj.Checksum) &&
                cloudChecksum.LastModified > localObj.LastModifiedDate)
            {
                yield return cloudChecksum.Id;
            }
        }
    }
}
