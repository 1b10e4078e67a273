using Velmezo.SD7.Parameters.Enums;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Controls;

/// <summary>
/// One step of a fold transition on the dashboard: its description and status. Pressing it runs
/// Command with the step itself, which opens the step's manual controls.
/// </summary>
public class TransitionStep : Button
{
    public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(TransitionStep),
        propertyChanged: (b, _, _) => ((TransitionStep)b).ShowStatus());

    public static readonly BindableProperty StatusProperty = BindableProperty.Create(nameof(Status), typeof(TransitionStatus), typeof(TransitionStep),
        propertyChanged: (b, _, _) => ((TransitionStep)b).ShowStatus());

    public TransitionStep()
    {
        CommandParameter = this;
    }

    public string Description { get => (string)GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }

    public TransitionStatus Status { get => (TransitionStatus)GetValue(StatusProperty); set => SetValue(StatusProperty, value); }

    private void ShowStatus() => Text = $"{Description}: {Status}";
}
