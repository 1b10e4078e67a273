/*
 * Shared view model base with validation support, appearing and disappearing hooks that BasePage
 * calls, and a back command.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Velmezo.SD7.App.Maui
{
    public abstract partial class BaseViewModel : ObservableValidator
    {
        protected IAppNavigator AppNavigator { get; }

        protected BaseViewModel(IAppNavigator appNavigator)
        {
            this.AppNavigator = appNavigator;
        }

        public virtual Task OnAppearingAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task OnDisappearingAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The generated command is BackCommand; it sends this view model's full type name as the
        /// back-navigation payload.
        /// </summary>
        [RelayCommand]
        protected virtual Task BackAsync()
        {
            return AppNavigator.GoBackAsync(animated:false, this.GetType().FullName);
        }
        
    }
}
