/*
 * Paints the steering gauge as a background fill, then a row of major ticks with finer ticks and
 * numeric labels, then a triangle marking the value. Ticks and triangle use the same horizontal
 * mapping, RangeStart at Padding from the left and RangeEnd at Padding from the right. The marker
 * therefore sits over the matching tick when the range is a whole multiple of TickInterval. All
 * state comes from public properties that the owning view sets before it invalidates.
 */
using System;
using Microsoft.Maui.Graphics;

namespace Velmezo.SD7.App.Maui.UI.Controls.TransportModeSteeringControl;

public class TransportModeSteeringControlDrawable : IDrawable
{
    /// <summary>
    /// The inset on each side; the draw code also uses a literal 30 for both insets together, so
    /// the two must change together.
    /// </summary>
    private const double Padding = 15;

    /// <summary>
    /// Half the marker's width and its full height.
    /// </summary>
    private const float TriangleSize = 20;
        public Paint TickPaint { get; set; } = new SolidPaint(Colors.DarkGray);
        public Paint MiniTickPaint { get; set; } = new SolidPaint(Colors.LightSlateGray);
        public Paint ValuePaint { get; set; } = new SolidPaint(Colors.Red);
        public double RangeStart { get; set; } = -20;
        public double RangeEnd { get; set; } = 20;
        public double TickInterval { get; set; } = 5;
        // Default to SolidPaint
        public Paint Background { get; set; } = new SolidPaint(Colors.WhiteSmoke);
    public float FontSize { get; set; } = 20;
    public Color FontColour { get; set; } = Colors.Red;
    public double Value { get; set; }
    public bool Inverse { get; set; } = true;

    /// <summary>
    /// Order matters: each step paints over the ones before it.
    /// </summary>
    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        canvas.Antialias = true;
        DrawCanvas(canvas, dirtyRect);
        DrawTicks(canvas, dirtyRect);
        DrawValueTriangle(canvas, dirtyRect);
    }
    public virtual void DrawCanvas(ICanvas canvas, RectF dirtyRect)
    {
        // Set background color based on Paint
        canvas.SaveState();
        canvas.SetFillPaint(Background, dirtyRect);
        canvas.FillRectangle(dirtyRect);
        canvas.RestoreState();
    }

    public virtual void DrawTicks(ICanvas canvas, RectF dirtyRect)
    {
        // Here width is the tick length, a quarter of the height, and height is the top of the
        // ticks, which centres them; for a rect 150 high the ticks run from 56.25 to 93.75.
        var width  = dirtyRect.Height / 4;
        var height = dirtyRect.Height / 2 - width / 2;

        // Both operands are truncated before an integer division. The defaults of -20 to 20 in
        // steps of 5 give 8 gaps and 9 major ticks. Any remainder is dropped, while the gaps still
        // stretch across the full width.
        var totalTicks = (int)Math.Abs(RangeStart - RangeEnd) / (int)TickInterval;

        var canvasPosition = (dirtyRect.Width - 30d) / totalTicks;

        // Each gap is split into TickInterval parts, and TickInterval - 1 mini ticks are drawn,
        // for example 4 per gap for an interval of 5; none follow the last tick.
        var miniCanvasPosition = canvasPosition / TickInterval;

        for (var i = 0; i <= totalTicks; i++)
        {
            var position = new Point(dirtyRect.X + Padding + i * canvasPosition, dirtyRect.Y + height);

            var rect = new Rect(position.X, position.Y, 3, width);
            canvas.SetFillPaint(TickPaint, rect);
            canvas.FillRectangle(rect);

            if (i < totalTicks)
                for (var i2 = 1; i2 < TickInterval; i2++)
                {
                    var miniPosition = new Point(rect.X + miniCanvasPosition * i2, position.Y);

                    var miniRect = new Rect(miniPosition.X, miniPosition.Y, 1.5, width / 2);
                    canvas.SetFillPaint(MiniTickPaint, miniRect);
                    canvas.FillRectangle(miniRect);
                }

            canvas.Font      = Microsoft.Maui.Graphics.Font.DefaultBold;
            canvas.FontSize  = FontSize;
            canvas.FontColor = FontColour;

            // Labels show magnitude only, so -20 to 20 reads 20, 15, 10, 5, 0, 5, 10, 15, 20; each
            // label sits two tick lengths below the tick top, centred on the tick's left edge.
            var text = Math.Abs(RangeStart + i * TickInterval);

            var point = (PointF)position.Offset(0, width * 2);

            canvas.DrawString(text.ToString(System.Globalization.CultureInfo.InvariantCulture), point.X, point.Y,
                              HorizontalAlignment.Center);
        }
    }

    public virtual void DrawValueTriangle(ICanvas canvas, RectF dirtyRect)
    {
        //Inverse logic for UI
        var steeringValue = Inverse ? Value : -Value;

        // The value becomes a fraction of the range, clamped to 0..1. With a range of -20 to 20
        // and a width of 330, a Value of 10 with Inverse false gives -10 and a fraction of 0.25.
        // The tip is then at 300 * 0.25 + 15 = 90, the x of the tick labelled 10.
        var value = (steeringValue - RangeStart) / (RangeEnd - RangeStart);
            
        if (steeringValue > RangeEnd)
            value = 1;
            
        if (steeringValue < RangeStart)
            value = 0;
            
        //Triangle
        var tipX = (float)((dirtyRect.Width - 30) * value + Padding);
        // The tip sits TriangleSize above the middle and the base sits higher still, so the marker
        // points down at the ticks; at a height of 150 the tip is at 55, just above the tick tops.
        var tipY = dirtyRect.Height / 2 - TriangleSize;
            
        var triangle = new PathF();
        triangle.MoveTo(tipX,                tipY);
        triangle.LineTo(tipX - TriangleSize, tipY - TriangleSize);
        triangle.LineTo(tipX + TriangleSize, tipY - TriangleSize);
            
        // The marker is filled with a single colour taken from ValuePaint.
        canvas.FillColor = ValuePaint.ToColor();
        canvas.FillPath(triangle);
    }
}
