/*
 * Result codes an archive operation can report; two of the codes also name a follow-up action.
 */
namespace TormeVan.Core.Archives.Enums
{
    public enum ArchiveError
    {
        NoError, 
        Failed, 
        FailedAndRestoreRequired,
        SuccessButControllerRestartRequired,
    }
}
