/*
 * Narrows collections of loads and fields to what a client, farm, field and crop filter selects. A
 * selected field takes priority over the farm and client choices, and the crop choice is applied
 * afterwards to loads only. Farm and client matching for both methods goes through
 * IsFieldInFarmAndClient. Results are deferred LINQ queries, so the filter and field lookups run
 * only when the caller enumerates them.
 */
using TormeVan.Farm.FarmObjects;
using System.Collections.Generic;
using System.Linq;


namespace TormeVan.Core.Services
{
    public class FarmObjectFilterService : IFarmObjectFilterService
    {
      
        public IEnumerable<ILoad> FilterILoads(IEnumerable<ILoad> unloads, FarmInfo farmInfo, DataModels.FarmInfoFilter clientFarmFieldFilter)
        {         
            // The input is copied into a list once, so every later query works over one fixed
            // snapshot.
            List<ILoad> loads = unloads.ToList();
            IEnumerable<ILoad> filteredLoads = loads;

            if (clientFarmFieldFilter.SelectedField != null)
            {
                filteredLoads = loads.Where(unload =>
                {
                    return clientFarmFieldFilter.SelectedField.Id.Equals(unload.FieldId);
                });
            }
            else if(clientFarmFieldFilter.SelectedFarm != null || clientFarmFieldFilter.SelectedClient != null)
            {
                // Each load's field is found by FieldId in farmInfo.Fields. If no field matches,
                // the helper gets null and the load is dropped.
                filteredLoads = loads.Where(unload =>
                {
                    var field = farmInfo.Fields.FirstOrDefault(f => f.Id.Equals(unload.FieldId));
                    return IsFieldInFarmAndClient(field, clientFarmFieldFilter.SelectedFarm, clientFarmFieldFilter.SelectedClient);
                });
            }
          
            // The crop test is layered on whichever query the field, farm or client step produced,
            // so both conditions must hold.
            if (clientFarmFieldFilter.SelectedCrop != null)
            {
                filteredLoads = filteredLoads.Where(unload =>
                {
                    return clientFarmFieldFilter.SelectedCrop.Id.Equals(unload.CropId);
                });
            }

            return filteredLoads;
        }

        public IEnumerable<Farm.FarmObjects.Field> FilterFields(IEnumerable<Farm.FarmObjects.Field> fields, DataModels.FarmInfoFilter clientFarmFieldFilter)
        {
            IEnumerable<Farm.FarmObjects.Field> filteredFields = fields;
            
          
            if (clientFarmFieldFilter.SelectedField != null)
            {
                filteredFields = fields.Where(field =>
                {
                    return clientFarmFieldFilter.SelectedField.Id.Equals(field.Id);
                });
            }
            else
            {
                // With no farm or client selected, the helper returns true, so every field passes.
                filteredFields = fields.Where(field =>
                {
                    return IsFieldInFarmAndClient(field, clientFarmFieldFilter.SelectedFarm, clientFarmFieldFilter.SelectedClient);
                });
            }

            return filteredFields;
        }

        /// <summary>
        /// Returns true only when the field belongs to the selected farm, or to the selected client
        /// when no farm is chosen, or when neither is chosen. A null field is always rejected.
        /// </summary>
        private bool IsFieldInFarmAndClient(Farm.FarmObjects.Field field, Farm.FarmObjects.Farm farm, Farm.FarmObjects.Client client)
        {
            if (field is null) return false;

            // A selected farm overrides the client: the || stops before the client test, so only
            // the farm id is compared. With no farm, a client whose id differs from
            // field.ParentFarm.ParentId falls through to false.
            if ((farm != null) || (client != null && !client.Id.Equals(field.ParentFarm.ParentId)))
            {
                if (farm != null)
                {
                    return farm.Id.Equals(field.ParentId);
                }
            }
            else
            {
                return true;
            }

            return false;
        }
    }
}
