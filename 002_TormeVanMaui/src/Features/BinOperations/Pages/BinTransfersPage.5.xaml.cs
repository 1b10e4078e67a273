using System;
using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.BinOperations.Pages
{
    /// <summary>
    /// Page for creating and managing bin transfers.
    /// </summary>
    public partial class BinTransfersPage : BasePage
    {
        /// <summary>
        /// Parameterless constructor for XAML instantiation.
        /// </summary>
        public BinTransfersPage()
        {
            InitializeComponent();
            // The view model receives this page's Navigation, so it has to be created here in the
            // constructor, where that page-specific instance is available.
            BindingContext = new BinTransfersPageViewModel(Navigation);
        }

        /// <inheritdoc />
        protected override void OnAppearing()
        {
            Console.WriteLine("*** BinTransfersPage OnAppearing called ***");
            base.OnAppearing();
            // The type check skips the call when BindingContext has been replaced with something
            // other than this view model.
            if (BindingContext is BinTransfersPageViewModel viewModel)
            {
                // This runs after base.OnAppearing, so the base page's appearing logic is done
                // before the view model refreshes.
                viewModel.OnAppearing();
            }
        }
    }
}
