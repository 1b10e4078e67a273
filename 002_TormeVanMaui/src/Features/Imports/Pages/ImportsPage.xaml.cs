/*
 * Imports page that receives its view model through the constructor, passes it with the title
 * "Imports" to BasePage, and binds to it.
 */
using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common.DataModels;

namespace TormeVan.Maui.Features.Imports.Pages;

public partial class ImportsPage : BasePage
{
    public ImportsPage(ImportsPageViewModel vm) : base(vm, "Imports")
    {
        InitializeComponent();

        BindingContext = vm;
    }
}
