using Common.Logging;
using Common.Tools;
using TormeVan.Core.Master;
using TormeVan.Common;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.Operations.FarmInfoObject
{
    /// <summary>
    /// Applies queued crop moisture offsets to dataManager.FarmInfo.Offsets. An offset is
    /// identified by the pair CropId and CartGuid; only Add and Edit change data, and Remove,
    /// UpdateId, AssignNewId and Clear return NotSupported.
    /// </summary>
    public class OffsetOperations : IOffsetOperations
    {
        /// <summary>
        /// logger used to log the info and error
        /// </summary>
        public ILog _logger;

        /// <summary>
        /// gets the logger which logs the info and error for offset operations
        /// </summary>
        /// <param name="logProvider">logger to log info and error</param>
        public OffsetOperations(ILogProvider logProvider)
        {
            _logger = logProvider.GetLogger<OffsetOperations>();
        }

        /// <summary>
        /// To add the offset and returns the resulting value
        /// </summary>
        /// <param name="farmOperation">edit farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult Add(IFarmOperation farmOperation, IDataManager dataManager)
        {
            var offset = farmOperation.Offset;

            PendingOperationResult result = 0;

            _logger.Info($"Add New Offset: [Offset : {offset.Offset} CropId : {offset.CropId} CartGuid : {offset.CartGuid}]");

            // Duplicates are judged on CropId plus CartGuid together, so one cart may hold one
            // offset per crop.
            if (dataManager.FarmInfo.Offsets.Any(o => o.CropId == offset.CropId &&
             o.CartGuid == offset.CartGuid))
            {
                result = PendingOperationResult.ItemAlreadyExists;
                return result;
            }

            // The incoming offset object is stored as is, with no parent-reference update, unlike
            // field adds.
            dataManager.FarmInfo.Offsets.Add(offset);
            result = PendingOperationResult.Success;

            return result;
        }

        /// <summary>
        /// To edit the offset and returns the resulting value
        /// </summary>
        /// <param name="editOperation">edit farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult Edit(IFarmOperation editOperation, IDataManager dataManager)
        {
            var updatedOffset = editOperation.Offset;

            PendingOperationResult result = 0;

            // A null offset returns the zero value of PendingOperationResult, not Success or
            // NotSupported.
            if (updatedOffset == null)
                return result;

            _logger.Info($"Edit Offset: [Offset : {updatedOffset.Offset} CropId : {updatedOffset.CropId} CartGuid : {updatedOffset.CartGuid} ]");

            // Matches on the same CropId and CartGuid key Add uses; FarmInfo or Offsets being null
            // falls through to the add branch below.
            var offsetToEdit = dataManager.FarmInfo?.Offsets?.FirstOrDefault(o => o.CropId == updatedOffset.CropId && o.CartGuid == updatedOffset.CartGuid);
            if (offsetToEdit != null)
            {
                // Only the offset value and modified date are copied; CropId and CartGuid are the
                // match key and stay unchanged.
                offsetToEdit.Offset = updatedOffset.Offset;
                offsetToEdit.LastModifiedDate = updatedOffset.LastModifiedDate;
                result = PendingOperationResult.Success;
            }
            else
            {
                // Edit acts as an upsert: an unknown crop and cart pair is added and still reports
                // Success, never EditItemNotFound. This line reads FarmInfo.Offsets without a null
                // check, so a null FarmInfo or Offsets throws here.
                dataManager.FarmInfo.Offsets.Add(updatedOffset);
                _logger.Info($"Edit Offset: Adding new offset for this cart");
                result = PendingOperationResult.Success;
            }

            return result;
        }

        /// <summary>
        /// To select offset and returns the resulting value
        /// </summary>
        /// <param name="editOperation">select farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult Select(IFarmOperation editOperation, IDataManager dataManager)
        {
            return PendingOperationResult.Success;
        }

        /// <summary>
        /// To clear offset and returns the resulting value
        /// </summary>
        /// <param name="editOperation">clear farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult Clear(IFarmOperation editOperation, IDataManager dataManager)
        {
            return PendingOperationResult.NotSupported;
        }

        /// <summary>
        /// To remove the offset and returns the resulting value
        /// </summary>
        /// <param name="removeOperation">remove farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult Remove(IFarmOperation removeOperation, IDataManager dataManager)
        {
            return PendingOperationResult.NotSupported;
        }

        /// <summary>
        /// To update Id for the offset and returns the resulting value
        /// </summary>
        /// <param name="updateIdOperation">update Id farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult UpdateId(IFarmOperation updateIdOperation, IDataManager dataManager)
        {
            return PendingOperationResult.NotSupported;
        }

        /// <summary>
        /// To assign new id for the offset and returns the resulting value
        /// </summary>
        /// <param name="updateIdOperation">assign new Id farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult AssignNewId(IFarmOperation updateIdOperation, IDataManager dataManager)
        {
            return PendingOperationResult.NotSupported;
        }
    }
}
