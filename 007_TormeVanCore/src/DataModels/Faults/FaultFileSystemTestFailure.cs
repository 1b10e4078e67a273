/*
 * Defines a critical fault with fixed header, detail and button captions from the resource
 * strings.
 */
using TormeVan.Common;
using System;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultFileSystemTestFailure : Fault
    {
        public override FaultLevel Level => FaultLevel.Critical;

        public override string Header => ResourceStrings.FaultFileSystemTestFailureHeader;
        public override string Detail => ResourceStrings.FaultFileSystemTestFailureDetail;
        public override string OkMessage => ResourceStrings.TakeMeThere;
        public override string CancelMessage => ResourceStrings.Close;
        /// <summary>
        /// Starts null; whoever raises the fault assigns the step the confirm button takes the user
        /// to.
        /// </summary>
        public override Action Action { get; set; }
    }
}
