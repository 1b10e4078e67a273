/*
 * Ties a page to its view model's lifecycle. The Loaded, appearing and disappearing events each
 * run the matching async view-model hook on a thread-pool thread. IsLoading is copied into the
 * view model's NavigationGuard: it becomes true when the page disappears and false when it appears
 * or loads. Controls are bound once, the first time the binding context becomes a
 * BasePageViewModel. The back button is always handled here, either by popping the stack or by
 * going to the dashboard route.
 */
using System;

namespace TormeVan.Maui.Utils.Mvvm;

public partial class BasePage
{
    public static readonly BindableProperty ContentPresenterViewModelProperty =
        BindableProperty.Create(nameof(ContentPresenterViewModel), typeof(BasePageViewModel), typeof(BasePage));


    public static readonly BindableProperty PageTitleProperty =
        BindableProperty.Create(nameof(PageTitle), typeof(string), typeof(BasePage), "");


    public static readonly BindableProperty DisplayTitleProperty =
        BindableProperty.Create(nameof(DisplayTitle), typeof(bool), typeof(BasePage));

    /// <summary>
    /// Every new IsLoading value is copied into the bound view model's NavigationGuard; nothing
    /// happens if the binding context is not a BasePageViewModel.
    /// </summary>
    public static readonly BindableProperty IsLoadingProperty =
        BindableProperty.Create(nameof(IsLoading),
            typeof(bool),
            typeof(BasePage),
            propertyChanged: (bindable, _, newValue) =>
                          SetPropertyChangedValue((BasePage)bindable, (bool)newValue));


    private static void SetPropertyChangedValue(BasePage basePageView, bool isLoading)
    {
        if (basePageView is BasePage page)
        {
            if (page.BindingContext is BasePageViewModel vm)
            {
                vm.NavigationGuard = isLoading;
            }
        }
    }

    public BasePageViewModel ContentPresenterViewModel
    {
        get => (BasePageViewModel)GetValue(ContentPresenterViewModelProperty);
        set => SetValue(ContentPresenterViewModelProperty, value);
    }

    public string PageTitle
    {
        get => (string)GetValue(PageTitleProperty);
        set => SetValue(PageTitleProperty, value);
    }

    public bool DisplayTitle
    {
        get => (bool)GetValue(DisplayTitleProperty);
        set => SetValue(DisplayTitleProperty, value);
    }

    public bool IsLoading
    {
        get => (bool)GetValue(IsLoadingProperty);
        set => SetValue(IsLoadingProperty, value);
    }


    public BasePage(
        BasePageViewModel contentPresenterViewModel,
        string title = ""

    )
    {
        InitializeComponent();
        ContentPresenterViewModel = contentPresenterViewModel;
        PageTitle = title;
        // An empty or null title hides the title, so DisplayTitle is true only when some text was
        // given.
        DisplayTitle = !string.IsNullOrEmpty(title);
        Shell.SetTabBarIsVisible(this, false);

        // The guard is cleared first, then OnLoadedAsync runs through Task.Run, so the hook
        // executes on a thread-pool thread rather than the UI thread.
        Loaded += async (_, _) =>
        {
            if (BindingContext is BasePageViewModel vm)
            {
                vm.NavigationGuard = false;
                await Task.Run(async () =>
                {
                    await vm.OnLoadedAsync();
                });
            }
        };
    }

    private bool _controlsBound;

    /// <summary>
    /// Binds the page's controls in code; a page overrides it. It runs once, when the page first gets
    /// its view model.
    /// </summary>
    protected virtual void BindControls()
    {
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // The _controlsBound flag keeps later binding-context changes from calling BindControls
        // again, so it runs at most once per page instance.
        if (!_controlsBound && BindingContext is BasePageViewModel)
        {
            _controlsBound = true;
            BindControls();
        }
    }

    /// <summary>
    /// Lets the user pick one of the items (the selected one marked) and hands the pick to
    /// onItemSelected; a cancel picks nothing.
    /// </summary>
    protected async Task DisplayPopupItemSelectionAsync<T>(View anchor, IEnumerable<T> items, T selectedItem, Func<T, Task> onItemSelected)
    {
        var list = items?.ToList() ?? new List<T>();
        // Each label is the item's string Name property if it has one, otherwise ToString(), with
        // "* " in front of the selected item; a selected item named "Red" shows as "* Red".
        var names = list.Select(item => (Equals(item, selectedItem) ? "* " : "")
            + (item?.GetType().GetProperty("Name")?.GetValue(item) as string ?? item?.ToString())).ToArray();
        var choice = await DisplayActionSheet(null, "Cancel", null, names);
        // Cancel or dismissal returns text that is not in names, which gives -1 and no callback.
        // If two labels are equal, IndexOf returns the first one, so the earlier item is picked.
        var index = Array.IndexOf(names, choice);
        if (index >= 0)
            await onItemSelected(list[index]);
    }

    protected override async void OnAppearing()
    {
        // Through the IsLoading property callback, this clears NavigationGuard before the
        // appearing hook runs.
        IsLoading = false;
        base.OnAppearing();
        if (BindingContext is BasePageViewModel vm)
        {
            await Task.Run(async () =>
            {
                await vm.OnAppearingAsync();
            });
        }
    }

    protected override async void OnDisappearing()
    {
        // Through the same callback, this sets NavigationGuard to true while the page is away.
        IsLoading = true;
        base.OnDisappearing();
        if (BindingContext is BasePageViewModel vm)
        {
            await Task.Run(async () =>
            {
                await vm.OnDisappearingAsync();
            });
        }
    }

    protected override bool OnBackButtonPressed()
    {
        // With more than one page on the stack, the top page is popped; at the root, the app goes
        // to the absolute DashboardPage route. Neither navigation task is awaited, and returning
        // true stops the default back handling.
        if (Shell.Current.Navigation.NavigationStack.Count > 1)
        {
            Shell.Current.Navigation.PopAsync();
        }
        else
        {
            Shell.Current.GoToAsync("//DashboardPage");
        }
        return true;
    }
}
