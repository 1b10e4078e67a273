/*
 * Builds the page's XAML-defined controls and binds them to the injected view model, which is also
 * passed to the base page with an empty string.
 */
using Microsoft.Maui.Controls;

using TormeVan.Common;
using TormeVan.Core;
using TormeVan.Core.DataModels;

using TormeVan.Maui.UI.Controls.Shared;
using TormeVan.Maui.Utils.Mvvm;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Behaviors;
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Maui.Features.UnloadOperations.Pages;

public partial class TruckloadSelectPage : BasePage
{
	public TruckloadSelectPage(TruckloadSelectPageViewModel vm)
		: base(vm, "")
	{
		InitializeComponent();

        // The XAML bindings created by InitializeComponent resolve against this view model.
        BindingContext = vm;

    }
}
