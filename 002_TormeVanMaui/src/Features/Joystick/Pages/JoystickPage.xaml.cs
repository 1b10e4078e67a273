/*
 * Builds the joystick page around an injected view model, which also serves as its binding
 * context.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.Joystick.Pages;

public partial class JoystickPage : BasePage {
    public JoystickPage(JoystickPageViewModel vm) : base(vm, "Joystick") {
        InitializeComponent();
        BindingContext = vm;
    }
}
