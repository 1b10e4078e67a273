/*
 * Declares filtering of fields and of loads by a FarmInfoFilter; load filtering also takes a
 * FarmInfo alongside the filter.
 */
using TormeVan.Core.DataModels;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Core.Services;

public interface IFarmObjectFilterService
{
    IEnumerable<Field> FilterFields(IEnumerable<Field> fields, FarmInfoFilter clientFarmFieldFilter);

    IEnumerable<ILoad> FilterILoads(IEnumerable<ILoad> unloads, FarmInfo farmInfo,
        FarmInfoFilter clientFarmFieldFilter);
}
