using TormeVan.Common;


namespace TormeVan.Core.DataModels.Faults
{
    /// <summary>
    /// Reports a sensor harness problem as a critical fault. Its header and detail are fixed
    /// resource strings, and it adds no buttons or callback of its own.
    /// </summary>
    public class FaultSensorHarness : Fault
    {
        public override FaultLevel Level
        {
            get
            {
                return FaultLevel.Critical;
            }
        }

        public override string Header
        {
            get
            {
                return ResourceStrings.FaultSensorHarnessHeader;
            }
        }

        public override string Detail
        {
            get
            {
                return ResourceStrings.FaultSensorHarnessDetail;
            }
        }
    }
}
