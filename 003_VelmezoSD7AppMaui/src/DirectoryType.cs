/*
 * Storage folder choice passed to GetStorageDirectory; All is 0, the default.
 */
namespace Velmezo.SD7.App.Maui
{
    public enum DirectoryType
    {
        All = 0,
        AppLogs,
        Controller
    }
}
