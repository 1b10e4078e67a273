/*
 * Holds the absolute Shell route, marked by the leading "//", for the diagnostics page.
 */
namespace Velmezo.SD7.App.Maui
{
    public static class AppRoutes
    {
        public const string DiagnosticsPage = "//DiagnosticsPage";
    }
}
