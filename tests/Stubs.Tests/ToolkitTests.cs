using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core.Views;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;

namespace Stubs.Tests;

public class ToolkitTests
{
    [Fact]
    public async Task ShowPopupAsync_ShowsModalPageAndGivesCloseResult()
    {
        var page = new ContentPage();
        var popup = new Popup();

        var shown = page.ShowPopupAsync(popup);
        Assert.Same(popup, Assert.IsType<PopupPage>(Assert.Single(page.Navigation.ModalStack)).Popup);
        await popup.CloseAsync(42);

        Assert.Equal(42, await shown);
        Assert.Empty(page.Navigation.ModalStack);
    }

    [Fact]
    public void EventToCommandBehavior_RunsViewModelCommandOnEvent()
    {
        var toggles = 0;
        var view = new Switch { BindingContext = new { Toggle = new Command(() => toggles++) } };
        var behavior = new EventToCommandBehavior { EventName = nameof(Switch.Toggled) };
        behavior.SetBinding(EventToCommandBehavior.CommandProperty, "Toggle");
        view.Behaviors.Add(behavior);

        view.IsToggled = true;

        Assert.Equal(1, toggles);
    }
}
