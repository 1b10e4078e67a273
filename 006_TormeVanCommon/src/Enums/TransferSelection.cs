/*
 * The picked side of a transfer; None (0) means neither.
 */
namespace TormeVan.Common.Enums
{
    public enum TransferSelection
    {
        None,
        Source,
        Destination
    }
}
