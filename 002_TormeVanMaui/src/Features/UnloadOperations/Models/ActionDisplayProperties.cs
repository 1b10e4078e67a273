using CommunityToolkit.Mvvm.ComponentModel;

namespace TormeVan.Maui.Features.UnloadOperations.Models;

/// <summary>
/// How a page's header action shows: its button width, and whether the action is offered.
/// </summary>
public partial class ActionDisplayProperties : ObservableObject
{
    [ObservableProperty] private bool _allowAction = true;

    public ActionDisplayProperties(double width)
    {
        Width = width;
    }

    public double Width { get; }
}
