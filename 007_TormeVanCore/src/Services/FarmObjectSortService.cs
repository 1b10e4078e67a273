/*
 * Orders each kind of farm object by the property that a SortMethod value names, in the direction
 * the caller gives. Each method maps the SortMethod it supports to one key selector and passes it,
 * with the direction, to the OrderBySortDirection extension. Values a method does not handle fall
 * to its default case. For names, that is Name. For loads and truckloads, it is their time. Bin
 * transfers are returned in their input order.
 */
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;
using TormeVan.Extensions;
using TormeVan.Farm.FarmObjects;
using System.Collections.Generic;
using System.ComponentModel;

namespace TormeVan.Core.Services
{
    /// <summary>
    /// The class holds no state. Each method depends only on its arguments and returns a new
    /// sequence rather than changing the input.
    /// </summary>
    public class FarmObjectSortService : IFarmObjectSortService
    {
        public IEnumerable<Bin> SortBins(IEnumerable<Bin> bins, SortMethod sortMethod, ListSortDirection listSortDirection)
        {
            IEnumerable<Bin> sortedBins;

            switch (sortMethod)
            {
                case SortMethod.Name:
                case SortMethod.IdentifierAZ:
                // Any SortMethod not listed, such as Time or Truck, also sorts bins by Name.
                default:
                    sortedBins = bins.OrderBySortDirection(x => x.Name, listSortDirection);
                    break;
                // The direction still comes from the caller. ModifiedNewest picks LastModifiedDate
                // as the key but does not force a descending order.
                case SortMethod.ModifiedNewest:
                    sortedBins = bins.OrderBySortDirection(x => x.LastModifiedDate, listSortDirection);
                    break;
            }

            return sortedBins;
        }

        public IEnumerable<Truck> SortTrucks(IEnumerable<Truck> trucks, SortMethod sortMethod, ListSortDirection listSortDirection)
        {
            IEnumerable<Truck> sortedTrucks;

            switch (sortMethod)
            {
                case SortMethod.Name:
                case SortMethod.IdentifierAZ:
                // Trucks follow the same rules as bins: Name for unlisted methods,
                // LastModifiedDate for ModifiedNewest.
                default:
                    sortedTrucks = trucks.OrderBySortDirection(x => x.Name, listSortDirection);
                    break;
                case SortMethod.ModifiedNewest:
                    sortedTrucks = trucks.OrderBySortDirection(x => x.LastModifiedDate, listSortDirection);
                    break;
            }

            return sortedTrucks;
        }

        public IEnumerable<Field> SortFields(IEnumerable<Field> fields, SortMethod sortMethod, ListSortDirection listSortDirection)
        {
            IEnumerable<Field> sortedFields;

            switch (sortMethod)
            {
                case SortMethod.Name:
                case SortMethod.IdentifierAZ:
                default:
                    sortedFields = fields.OrderBySortDirection(x => x.Name, listSortDirection);
                    break;
                // Sorting by client name reads x.ParentFarm.ParentClient.Name, so every field
                // needs both a parent farm and a parent client when the result is enumerated.
                case SortMethod.ClientAZ:
                    sortedFields = fields.OrderBySortDirection(x => x.ParentFarm.ParentClient.Name, listSortDirection);
                    break;
                // FarmAZ needs only ParentFarm to be set.
                case SortMethod.FarmAZ:
                    sortedFields = fields.OrderBySortDirection(x => x.ParentFarm.Name, listSortDirection);
                    break;
                case SortMethod.ModifiedNewest:
                    sortedFields = fields.OrderBySortDirection(x => x.LastModifiedDate, listSortDirection);
                    break;
            }

            return sortedFields;
        }

        public IEnumerable<BinTransfer> SortBinTransfers(IEnumerable<BinTransfer> binTransfers, SortMethod sortMethod, ListSortDirection listSortDirection)
        {
            IEnumerable<BinTransfer> sortedTransfers;

            switch (sortMethod)
            {
                case SortMethod.BinTransferTime:
                    sortedTransfers = binTransfers.OrderBySortDirection(x => x.DateTime, listSortDirection);
                    break;
                case SortMethod.BinTransferSource:
                    sortedTransfers = binTransfers.OrderBySortDirection(x => x.SourceName, listSortDirection);
                    break;
                case SortMethod.BinTransferDestination:
                    sortedTransfers = binTransfers.OrderBySortDirection(x => x.DestinationName, listSortDirection);
                    break;
                // Unlike the other methods, an unrecognised SortMethod leaves the transfers
                // unsorted and returns the input sequence itself.
                default:
                    sortedTransfers = binTransfers;
                    break;
            }

            return sortedTransfers;
        }

        public IEnumerable<ILoad> SortILoads(IEnumerable<ILoad> unloads, SortMethod sortMethod, ListSortDirection listSortDirection)
        {
            IEnumerable<ILoad> sortedUnloads;

            switch (sortMethod)
            {
                // Time and every unlisted SortMethod order loads by EndDateTime, not by a start
                // time.
                case SortMethod.Time:
                default:
                    sortedUnloads = unloads.OrderBySortDirection(x => x.EndDateTime, listSortDirection);
                    break;
                // BinName, TruckName and FieldName are read directly from each load, so these
                // sorts do not need parent objects.
                case SortMethod.Bin:
                    sortedUnloads = unloads.OrderBySortDirection(x => x.BinName, listSortDirection);
                    break;
                case SortMethod.Truck:
                    sortedUnloads = unloads.OrderBySortDirection(x => x.TruckName, listSortDirection);
                    break;
                case SortMethod.Field:
                    sortedUnloads = unloads.OrderBySortDirection(x => x.FieldName, listSortDirection);
                    break;
                case SortMethod.ModifiedNewest:
                    sortedUnloads = unloads.OrderBySortDirection(x => x.LastModifiedDate, listSortDirection);
                    break;
            }

            return sortedUnloads;
        }

        public IEnumerable<Crop> SortCrops(IEnumerable<Crop> crops, SortMethod sortMethod, ListSortDirection listSortDirection)
        {
            IEnumerable<Crop> sortedCrops;

            switch (sortMethod)
            {
                // Crops, farms and clients share the bins' mapping: Name by default and
                // LastModifiedDate for ModifiedNewest.
                case SortMethod.Name:
                case SortMethod.IdentifierAZ:
                default:
                    sortedCrops = crops.OrderBySortDirection(x => x.Name, listSortDirection);
                    break;
                case SortMethod.ModifiedNewest:
                    sortedCrops = crops.OrderBySortDirection(x => x.LastModifiedDate, listSortDirection);
                    break;
            }

            return sortedCrops;
        }

        public IEnumerable<Farm.FarmObjects.Farm> SortFarms(IEnumerable<Farm.FarmObjects.Farm> farms, SortMethod sortMethod, ListSortDirection listSortDirection)
        {
            IEnumerable<Farm.FarmObjects.Farm> sortedFarms;

            switch (sortMethod)
            {
                case SortMethod.Name:
                case SortMethod.IdentifierAZ:
                default:
                    sortedFarms = farms.OrderBySortDirection(x => x.Name, listSortDirection);
                    break;
                case SortMethod.ModifiedNewest:
                    sortedFarms = farms.OrderBySortDirection(x => x.LastModifiedDate, listSortDirection);
                    break;
            }

            return sortedFarms;
        }

        public IEnumerable<Client> SortClients(IEnumerable<Client> clients, SortMethod sortMethod, ListSortDirection listSortDirection)
        {
            IEnumerable<Client> sortedClients;

            switch (sortMethod)
            {
                case SortMethod.Name:
                case SortMethod.IdentifierAZ:
                default:
                    sortedClients = clients.OrderBySortDirection(x => x.Name, listSortDirection);
                    break;
                case SortMethod.ModifiedNewest:
                    sortedClients = clients.OrderBySortDirection(x => x.LastModifiedDate, listSortDirection);
                    break;
            }

            return sortedClients;
        }
        /// <summary>
        /// Each case returns directly instead of assigning a local variable. The mapping matches
        /// SortILoads, except that time uses the truckload's DateTime.
        /// </summary>
        public IEnumerable<Truckload> SortTruckloads(IEnumerable<Truckload> truckloads, SortMethod sortMethod, ListSortDirection listSortDirection)
        {
     
            switch (sortMethod)
            {
                case SortMethod.Time:
                    return truckloads.OrderBySortDirection(x => x.DateTime, listSortDirection);
                case SortMethod.Bin:
                    return truckloads.OrderBySortDirection(x => x.BinName, listSortDirection);
                case SortMethod.Truck:
                    return truckloads.OrderBySortDirection(x => x.TruckName, listSortDirection);
                case SortMethod.Field:
                    return truckloads.OrderBySortDirection(x => x.FieldName, listSortDirection);
                case SortMethod.ModifiedNewest:
                    return truckloads.OrderBySortDirection(x => x.LastModifiedDate, listSortDirection);
                // The default is the same as Time, so an unlisted SortMethod sorts by DateTime.
                default:
                    return truckloads.OrderBySortDirection(x => x.DateTime, listSortDirection);
            }
        }
    }
}
