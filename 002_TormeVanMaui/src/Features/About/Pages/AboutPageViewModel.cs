/*
 * Exposes three commands that each navigate to a fixed route with no parameters, relying on the
 * shared base view model for navigation.
 */
using TormeVan.Maui.Utils.Mvvm;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Threading.Tasks;

namespace TormeVan.Maui.Features.About.Pages
{
    public partial class AboutPageViewModel : BasePageViewModel
    {
        public AboutPageViewModel(BasePageService basePageService) : base(basePageService)
        {
        }

        /// <summary>
        /// RelayCommand generates a bindable asynchronous command named after the method plus
        /// Command, such as NavigateToAttributionsCommand, for the page to invoke.
        /// </summary>
        [RelayCommand]
        private async Task NavigateToUpdateAndManualPage()
        {
            await NavigateAsync("UpdateAndManualPage", null);
        }
        [RelayCommand]
        private async Task NavigateToAttributions()
        {
            await NavigateAsync("AttributionsPage", null);
        }
        [RelayCommand]
        private async Task NavigateToTermsAndConditionsPage()
        {
            await NavigateAsync("TermsAndConditionsPage", null);
        }
    }
}
