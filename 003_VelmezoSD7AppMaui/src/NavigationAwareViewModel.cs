/*
 * View model bases that react to Shell navigation parameters. Shell calls ApplyQueryAttributes
 * with the query dictionary of a navigation, UriHelper decides whether it is a back navigation,
 * and the call goes to OnBack or OnInit. The generic subclasses turn that into OnInitAsync with a
 * typed payload from UriHelper.GetData, OnBackAsync with the raw dictionary, or both.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace Velmezo.SD7.App.Maui
{
    public abstract class NavigationAwareBaseViewModel : BaseViewModel, IQueryAttributable
    {
        protected NavigationAwareBaseViewModel(IAppNavigator appNavigator) : base(appNavigator)
        {
        }

        public void ApplyQueryAttributes(IDictionary<string, object?> query)
        {
            // Exactly one of the two hooks runs for each navigation.
            if (UriHelper.IsGoingBack(query))
            {
                OnBack(query);
            }
            else
            {
                OnInit(query);
            }
        }

        protected virtual void OnBack(IDictionary<string, object?> query)
        {
        }

        protected virtual void OnInit(IDictionary<string, object?> query)
        {
        }
    }


    public abstract class NavigationAwareViewModel<TInit> : NavigationAwareBaseViewModel,
        IOnInitAwareViewModel<TInit>, IOnBackAwareViewModel
    {
        protected NavigationAwareViewModel(IAppNavigator appNavigator) : base(appNavigator)
        {
        }

        protected override void OnInit(IDictionary<string, object?> query)
        {
            // The task is not awaited, so ApplyQueryAttributes returns before an async override
            // completes.
            OnInitAsync(UriHelper.GetData<TInit>(query));
        }

        public virtual Task OnInitAsync(TInit? args)
        {
            return Task.CompletedTask;
        }

        protected override void OnBack(IDictionary<string, object?> query)
        {
            // Started without awaiting as well; the override gets the whole query dictionary.
            OnBackAsync(query);
        }

        public virtual Task OnBackAsync(IDictionary<string, object?> query)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// For view models that only react when navigation returns to them; forward navigation into
    /// them does nothing.
    /// </summary>
    public abstract class OnBackAwareViewModel : NavigationAwareBaseViewModel, IOnBackAwareViewModel
    {
        protected OnBackAwareViewModel(IAppNavigator appNavigator) : base(appNavigator)
        {
        }

        protected override void OnBack(IDictionary<string, object?> query)
        {
            OnBackAsync(query);
        }

        public virtual Task OnBackAsync(IDictionary<string, object?> query)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// For view models that only need the init payload; back navigation does nothing.
    /// </summary>
    public abstract class OnInitAwareViewModel<TInit> : NavigationAwareBaseViewModel, IOnInitAwareViewModel<TInit>
    {
        protected OnInitAwareViewModel(IAppNavigator appNavigator) : base(appNavigator)
        {
        }

        protected override void OnInit(IDictionary<string, object?> query)
        {
            OnInitAsync(UriHelper.GetData<TInit>(query));
        }

        public virtual Task OnInitAsync(TInit? args)
        {
            return Task.CompletedTask;
        }
    }
}
