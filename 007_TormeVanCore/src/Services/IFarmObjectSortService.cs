/*
 * Declares one sort for each kind of farm object: bins, transfers, fields, trucks, loads, crops,
 * farms, clients and truckloads. Every method takes the same SortMethod and ListSortDirection and
 * returns a sequence, so a caller can apply one chosen sort setting to any of these lists.
 */
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;
using TormeVan.Farm.FarmObjects;
using System.ComponentModel;

namespace TormeVan.Core.Services
{
    public interface IFarmObjectSortService
    {
        IEnumerable<Bin> SortBins(
          IEnumerable<Bin> bins,
          SortMethod sortMethod,
          ListSortDirection listSortDirection);

        IEnumerable<BinTransfer> SortBinTransfers(
          IEnumerable<BinTransfer> binTransfers,
          SortMethod sortMethod,
          ListSortDirection listSortDirection);

        IEnumerable<Field> SortFields(
          IEnumerable<Field> fields,
          SortMethod sortMethod,
          ListSortDirection listSortDirection);

        IEnumerable<Truck> SortTrucks(
          IEnumerable<Truck> trucks,
          SortMethod sortMethod,
          ListSortDirection listSortDirection);

        /// <summary>
        /// Works on the ILoad interface rather than a concrete type, so any ILoad implementation
        /// can be ordered; the parameter is named unloads.
        /// </summary>
        IEnumerable<ILoad> SortILoads(
          IEnumerable<ILoad> unloads,
          SortMethod sortMethod,
          ListSortDirection listSortDirection);

        IEnumerable<Crop> SortCrops(
          IEnumerable<Crop> crops,
          SortMethod sortMethod,
          ListSortDirection listSortDirection);

        /// <summary>
        /// The type is written as Farm.FarmObjects.Farm because inside TormeVan.Core.Services a
        /// bare Farm binds to the namespace TormeVan.Farm, not to the type.
        /// </summary>
        IEnumerable<Farm.FarmObjects.Farm> SortFarms(
          IEnumerable<Farm.FarmObjects.Farm> farms,
          SortMethod sortMethod,
          ListSortDirection listSortDirection);

        IEnumerable<Client> SortClients(
          IEnumerable<Client> clients,
          SortMethod sortMethod,
          ListSortDirection listSortDirection);

        IEnumerable<Truckload> SortTruckloads(
          IEnumerable<Truckload> truckloads,
          SortMethod sortMethod,
          ListSortDirection listSortDirection);
    }
}
