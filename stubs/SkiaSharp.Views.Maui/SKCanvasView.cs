// Stand-in for the SkiaSharp.Views.Maui.Controls package (not served here): UseSkiaSharp and an
// SKCanvasView whose PaintSurface draws onto a real SkiaSharp raster surface of the view's size.
using SkiaSharp.Views.Maui;

namespace SkiaSharp.Views.Maui
{
    public class SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) : EventArgs
    {
        public SKSurface Surface { get; } = surface;
        public SKImageInfo Info { get; } = info;
    }
}

namespace SkiaSharp.Views.Maui.Controls
{
    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>Draws the view again: PaintSurface paints a fresh surface, whose picture is kept in LastImage.</summary>
        public void InvalidateSurface()
        {
            // Without a platform layout the view has no Width until a host sizes it; the requested size stands in.
            var info = new SKImageInfo(Math.Max(1, (int)(Width > 0 ? Width : WidthRequest)), Math.Max(1, (int)(Height > 0 ? Height : HeightRequest)));
            using var surface = SKSurface.Create(info);
            PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
            LastImage?.Dispose();
            LastImage = surface.Snapshot();
        }

        /// <summary>What the last PaintSurface drew, for a host to show or save.</summary>
        public SKImage LastImage { get; private set; }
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
