using Common.Logging;
using Common.Tools;
using TormeVan.Common;
using TormeVan.Core.Master;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmOperations;
using TormeVan.Farm.PendingOperations;

namespace TormeVan.Core.Operations.FarmInfoObject
{
    /// <summary>
    /// Applies queued field changes to dataManager.FarmInfo, matching fields by Id. Every method
    /// returns a PendingOperationResult and none throws for a missing field; only Add reports
    /// ItemAlreadyExists.
    /// </summary>
    public class FieldOperations : IFieldOperations
    {
        /// <summary>
        /// logger used to log the info and error
        /// </summary>
        public ILog _logger;

        /// <summary>
        /// gets the logger which logs the info and error for field operations
        /// </summary>
        /// <param name="logProvider">logger to log info and error</param>
        public FieldOperations(ILogProvider logProvider)
        {
            _logger = logProvider.GetLogger<FieldOperations>();
        }

        /// <summary>
        /// To remove the field and returns the resulting value
        /// </summary>
        /// <param name="farmOperation">remove farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult Remove(IFarmOperation farmOperation, IDataManager dataManager)
        {
            var field = farmOperation.Field;

            // Starts at the enum's zero value; every path below overwrites it before returning.
            PendingOperationResult result = 0;

            _logger.Info($"Removing Field: [{field.Name} ({field.Id})]");

            // Null-conditional lookup, so a missing FarmInfo or Fields list yields
            // EditItemNotFound instead of throwing.
            var fieldToRemove = dataManager.FarmInfo?.Fields?.FirstOrDefault(f => f.Id == field.Id);
            if (fieldToRemove != null)
            {
                // Removal goes through RemoveFarmObject by type and Id rather than the Fields list
                // directly, and only after the field is found by the same Id.
                dataManager.FarmInfo.RemoveFarmObject(FarmObjectType.Field, fieldToRemove.Id);
                result = PendingOperationResult.Success;
            }
            else
            {
                result = PendingOperationResult.EditItemNotFound;
            }

            return result;
        }

        /// <summary>
        /// To add the field and returns the resulting value
        /// </summary>
        /// <param name="farmOperation">add Farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult Add(IFarmOperation farmOperation, IDataManager dataManager)
        {
            var field = farmOperation.Field;

            PendingOperationResult result = 0;

            _logger.Info($"Adding New Field: [{field.Name} ({field.Id})]");

            // Unlike Remove and Edit, this reads FarmInfo.Fields without null checks, so a null
            // FarmInfo or Fields throws here.
            if (dataManager.FarmInfo.Fields.Any(f => f.Id == field.Id))
            {
                result = PendingOperationResult.ItemAlreadyExists;
                return result;
            }

            // The incoming field object itself is stored, not a copy, so later changes to the
            // operation's field are seen in FarmInfo.
            dataManager.FarmInfo.Fields.Add(field);

            _logger.Info($"Updating Parent References");
            // Runs only after a successful add so the new field gets its parent links; the
            // duplicate path returns before this.
            dataManager.FarmInfo.UpdateParentReferences(_logger);
            result = PendingOperationResult.Success;


            return result;
        }

        /// <summary>
        /// To edit the field and returns the resulting value
        /// </summary>
        /// <param name="editOperation">edit fam operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult Edit(IFarmOperation editOperation, IDataManager dataManager)
        {
            var field = editOperation.Field;

            PendingOperationResult result = 0;

            _logger.Info($"Editing Field: [{field.Name} ({field.Id})]");

            var fieldToEdit = dataManager.FarmInfo?.Fields?.FirstOrDefault(f => f.Id == field.Id);
            if (fieldToEdit != null)
            {
                // Copies only Name, Area, LastModifiedDate and parent farm; Id and any other
                // properties keep their current values.
                fieldToEdit.Name = field.Name;
                fieldToEdit.Area = field.Area;
                fieldToEdit.LastModifiedDate = field.LastModifiedDate;
                // The parent is set through SetParentFarm rather than a plain assignment.
                fieldToEdit.SetParentFarm(field.ParentFarm);

                result = PendingOperationResult.Success;
            }
            else
            {
                result = PendingOperationResult.EditItemNotFound;
            }

            return result;
        }

        /// <summary>
        /// To select the field and returns the resulting value
        /// </summary>
        /// <param name="editOperation">select farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult Select(IFarmOperation editOperation, IDataManager dataManager)
        {
            return PendingOperationResult.Success;
        }

        /// <summary>
        /// To clear the field and returns the resulting value
        /// </summary>
        /// <param name="editOperation">clear farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult Clear(IFarmOperation editOperation, IDataManager dataManager)
        {
            return PendingOperationResult.NotSupported;
        }

        /// <summary>
        /// To update Id of the field and returns the resulting value
        /// </summary>
        /// <param name="updateIdOperation">update Id farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult UpdateId(IFarmOperation updateIdOperation, IDataManager dataManager)
        {
            // The operation's Id is the current (old) field Id and Field.Id is the new one; the
            // lookup uses the old value.
            var editedfield = updateIdOperation.Field;

            PendingOperationResult result = 0;

            _logger.Info($"Editing Field Id: [{editedfield.Name} ({updateIdOperation.Id}) => ({editedfield.Id})]");

            var fieldToEdit = dataManager.FarmInfo?.Fields?.FirstOrDefault(f => f.Id.Equals(updateIdOperation.Id));
            if (fieldToEdit != null)
            {
                // Other fields are not checked for the new Id, so this can leave two fields
                // sharing an Id; AssignNewId handles that case.
                fieldToEdit.Id = editedfield.Id;
                fieldToEdit.LastModifiedDate = editedfield.LastModifiedDate;

                result = PendingOperationResult.Success;
            }
            else
            {
                result = PendingOperationResult.EditItemNotFound;
            }

            return result;
        }

        /// <summary>
        /// To assign new id of the field and returns the resulting value
        /// </summary>
        /// <param name="updateIdOperation">assign new Id farm operation</param>
        /// <param name="dataManager">Data manager</param>
        /// <returns>returns the result of operation</returns>
        public PendingOperationResult AssignNewId(IFarmOperation updateIdOperation, IDataManager dataManager)
        {
            // Looks for a second field carrying the same Id as the operation's field and gives it
            // a fresh Guid.
            var field = updateIdOperation.Field;

            PendingOperationResult result = 0;


            // Grouping on a bool splits fields into matching (Key true) and non-matching groups.
            // With fields A, B, C where A and C share the Id, the true group is [A, C] and Skip(1)
            // picks C, so the first occurrence keeps its Id. With three copies only the second is
            // re-identified per call.
            var duplicateFieldIdEdit = dataManager.FarmInfo?.Fields?.GroupBy(t => t.Id == field.Id).FirstOrDefault(group => group.Key && group.Count() > 1)?.Skip(1).FirstOrDefault();
            if (duplicateFieldIdEdit != null)
            {
                duplicateFieldIdEdit.Id = Guid.NewGuid();
                // Stamped with UTC now because the new Id is generated here rather than coming
                // from the operation.
                duplicateFieldIdEdit.LastModifiedDate = DateTime.UtcNow;
                result = PendingOperationResult.Success;
                // Logged after the change, so the message shows the new Guid.
                _logger.Info($"change duplicate Field Id: [{duplicateFieldIdEdit.Name}: {duplicateFieldIdEdit.Id} ");
            }
            else
            {
                // Also returned when no duplicate exists or FarmInfo or Fields is null, not only
                // when the field is absent.
                result = PendingOperationResult.EditItemNotFound;
            }

            return result;
        }
    }
}
