/*
 * Outcome of a controller file operation; None is 0 and the default, then Failed 1 through
 * FileNotFound 4.
 */
namespace Velmezo.SD7.App.Maui
{
    public enum ControllerFileOperationResult
    {
        None = 0,
        Failed,
        Success,
        Cancelled,
        FileNotFound
    }
}
