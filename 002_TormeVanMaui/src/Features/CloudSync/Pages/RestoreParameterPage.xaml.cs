/*
 * Builds the restore page by passing the injected view model and a fixed title to BasePage,
 * loading the compiled XAML, then binding the view model.
 */
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using RenviRio.Communication;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui;
using System.Runtime.CompilerServices;

namespace TormeVan.Maui.Features.CloudSync.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestoreParameterPage : BasePage
    {
        public RestoreParameterPage(RestoreParameterPageViewModel vm) : base(vm, "Restore Parameters")
        {
            InitializeComponent();

            // Assigned after InitializeComponent so the XAML bindings resolve against this view
            // model once the controls exist.
            BindingContext = vm;
        }
    }
}
