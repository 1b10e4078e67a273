/*
 * Checks that EventToCommandBehavior, bound by name to a command on an anonymous binding context,
 * runs that command once when the switch raises Toggled.
 */
using CommunityToolkit.Maui.Behaviors;

namespace Stubs.Tests;

public class ToolkitTests
{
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
