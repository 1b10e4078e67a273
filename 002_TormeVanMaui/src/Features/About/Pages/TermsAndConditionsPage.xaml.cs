/*
 * Hosts the terms screen, passing its title to the base page and binding the injected view model.
 */
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.About.Pages;

public partial class TermsAndConditionsPage : BasePage
{
    public TermsAndConditionsPage(TermsAndConditionsViewModel vm) : base(vm, "Terms & Conditions")
    {
        InitializeComponent();

        BindingContext = vm;
    }
}
