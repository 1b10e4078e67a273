/*
 * Unlike the other faults, every property here is a settable auto-property, so one instance can be
 * reworded, re-ranked and tied to equipment after creation.
 */
using TormeVan.Common;
using System;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultLoadCellError : Fault
    {
        public override System.Action Action { get; set; }

        /// <summary>
        /// Has no initializer, so it is null until set.
        /// </summary>
        public override string EquipmentName { get; set; }

        /// <summary>
        /// Defaults to critical but can be lowered per instance.
        /// </summary>
        public override FaultLevel Level { get; set; } = FaultLevel.Critical;

        public override string Header
        {
            get;
            set;
        } = ResourceStrings.LoadCellErrorNoneHeader;

        public override string Detail
        {
            get;
            set;
        } = ResourceStrings.LoadCellErrorNoneDetail;

        public override string OkMessage
        {
            get;
            set;
        } = ResourceStrings.Settings;

        public override string CancelMessage
        {
            get;
            set;
        } = ResourceStrings.Dismiss;

    }
}
