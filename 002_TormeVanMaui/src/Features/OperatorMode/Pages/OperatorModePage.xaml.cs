using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.OperatorMode.Pages;

/// <summary>
/// Operator mode, which the shell's flyout and the master mode indicator open: the cart weight for
/// the operator, with zero.
/// </summary>
public partial class OperatorModePage : BasePage
{
    public OperatorModePage(OperatorModePageViewModel vm) : base(vm, "Operator Mode")
    {
        InitializeComponent();
        BindingContext = vm;
    }
}
