// Stand-in for the SkiaSharp.Views.Maui.Controls package (not served here): UseSkiaSharp, and the two
// namespaces that 002's BinTransfersPage imports with using lines while drawing nothing with them,
// each held by one of the package's types.
namespace SkiaSharp.Views.Maui
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKCanvasView : View
    {
    }
}

namespace SkiaSharp.Views.Maui.Controls.Hosting
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>On a phone this registers the SkiaSharp view handlers; without handlers there is nothing to add.</summary>
        public static MauiAppBuilder UseSkiaSharp(this MauiAppBuilder builder) => builder;
    }
}
