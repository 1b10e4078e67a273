/*
 * Builds the page from an injected view model, passing it and "Cloud Sync" to the base
 * constructor, then binding to it.
 */
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.CloudSync.Pages;

public partial class CloudSyncPage : BasePage
{
  public CloudSyncPage(CloudSyncPageViewModel vm) : base(vm, "Cloud Sync")
  {
    InitializeComponent();
    // Bindings in the XAML resolve against this view model.
    BindingContext = vm;
  }
}
