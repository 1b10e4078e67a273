/*
 * Gives the same hooks and back command as BaseViewModel, but built on ObservableRecipient for
 * messenger use. BasePage only forwards appearing and disappearing when the binding context is a
 * BaseViewModel, and this class does not derive from it.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Threading.Tasks;

namespace Velmezo.SD7.App.Maui
{
    /// <summary>
    /// Base VM that also supports Messenger
    /// </summary>
    public abstract partial class BaseViewModelRecipient : ObservableRecipient
    {
        protected IAppNavigator AppNavigator { get; }

        protected BaseViewModelRecipient(IAppNavigator appNavigator)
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
        /// Generated as BackCommand; the payload is this view model's full type name.
        /// </summary>
        [RelayCommand]
        protected virtual Task BackAsync()
        {
            return AppNavigator.GoBackAsync(animated: false, this.GetType().FullName);
        }

    }
}
