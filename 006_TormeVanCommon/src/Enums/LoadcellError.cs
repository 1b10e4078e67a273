/*
 * Load cell fault codes stored as uint: NONE is 0, and the faults count upward from 1 in
 * declaration order.
 */
namespace TormeVan.Common.Enums
{
    public enum LoadcellError : uint
    {
        NONE = 0,
        ANOMALY_WARN,
        DRIFT_WARN,
        OC_SIG_POS,
        OC_SIG_NEG,
        OC_EXC_POS,
        OC_EXC,
        SC_SIG_EXC,
        SC_SIG_POS_SIG_NEG,
        SC_EXCITATION,
        UNIDENTIFIED
    };
}
