namespace Velmezo.SD7.App.Maui.UI.Controls.HorizontalProgressBar;

/// <summary>
/// A progress bar (Progress 0 to 1) painted with a brush for the filled part and one for the rest.
/// </summary>
public class HorizontalProgressBar : ProgressBar
{
    public static readonly BindableProperty ProgressBrushProperty = BindableProperty.Create(nameof(ProgressBrush), typeof(Brush), typeof(HorizontalProgressBar),
        propertyChanged: (b, _, v) => ((HorizontalProgressBar)b).ProgressColor = (v as SolidColorBrush)?.Color);

    public static readonly BindableProperty StrokeBrushProperty = BindableProperty.Create(nameof(StrokeBrush), typeof(Brush), typeof(HorizontalProgressBar),
        propertyChanged: (b, _, v) => ((HorizontalProgressBar)b).Background = (Brush)v);

    public Brush ProgressBrush { get => (Brush)GetValue(ProgressBrushProperty); set => SetValue(ProgressBrushProperty, value); }

    public Brush StrokeBrush { get => (Brush)GetValue(StrokeBrushProperty); set => SetValue(StrokeBrushProperty, value); }
}
