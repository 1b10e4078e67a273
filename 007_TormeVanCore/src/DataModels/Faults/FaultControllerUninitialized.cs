/*
 * Defines a critical fault whose header, detail and two button captions are fixed resource
 * strings, while the action is supplied from outside.
 */
using TormeVan.Common;
using System;

namespace TormeVan.Core.DataModels.Faults
{
    public class FaultControllerUninitialized : Fault
    {
        public override FaultLevel Level => FaultLevel.Critical;

        public override string Header => ResourceStrings.FaultControllerUninitializedHeader;
        public override string Detail => ResourceStrings.FaultControllerUninitializedDetail;
        public override string OkMessage => ResourceStrings.TakeMeThere;
        public override string CancelMessage => ResourceStrings.Close;
        /// <summary>
        /// Left null until the code raising the fault assigns what the confirm button should do.
        /// </summary>
        public override Action Action { get; set; }
    }
}
