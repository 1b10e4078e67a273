using TormeVan.Maui.Features.Archive.Enums;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;

namespace TormeVan.Maui.Features.Archive.Pages;

public partial class WeightsArchivePage : BasePage
{
    public WeightsArchivePage()
    {
        InitializeComponent();

        // NavigateToFilterPage
        FilterGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, static (WeightsArchivePageViewModel v) => v.NavigateToFilterPageCommand, mode: BindingMode.OneTime);

        // These bind by property name and resolve at runtime against the binding context.
        SavedWeightsTabGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ViewModel.FieldsTabSelectedCommand));
        TruckSavedWeightsTabGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ViewModel.TrucksTabSelectedCommand));
        BinSavedWeightsTabGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ViewModel.BinsTabSelectedCommand));

        // hitting back arrow in toolbar (need to navigate back from this page to it's calling page)
        BackArrowGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, static (WeightsArchivePageViewModel v) => v.GoBackCommand, mode: BindingMode.OneTime);

        // ApplySort
        ApplySortFilterGestureRecognizer.SetBinding(ApplySortFilterGestureRecognizer.CommandProperty, static (WeightsArchivePageViewModel v) => v.ApplySortPressedCommand, mode: BindingMode.OneTime);
        // The sort options are read once, so this binding takes the options object present when
        // the binding context is set and does not follow later replacement of it.
        ApplySortFilterGestureRecognizer.SetBinding(ApplySortFilterGestureRecognizer.CommandParameterProperty, static (WeightsArchivePageViewModel v) => v.CurrentSortOptions, mode: BindingMode.OneTime);
        // Filter, direction and list are OneWay, so the recognizer sees later changes to them from
        // the view model.
        ApplySortFilterGestureRecognizer.SetBinding(ApplySortFilterGestureRecognizer.CurrentSortFilterProperty, static (WeightsArchivePageViewModel v) => v.CurrentSortFilter, mode: BindingMode.OneWay);
        ApplySortFilterGestureRecognizer.SetBinding(ApplySortFilterGestureRecognizer.CurrentSortDirectionProperty, static (WeightsArchivePageViewModel v) => v.CurrentSortDirection, mode: BindingMode.OneWay);
        ApplySortFilterGestureRecognizer.SetBinding(ApplySortFilterGestureRecognizer.CurrentListProperty, static (WeightsArchivePageViewModel v) => v.CurrentList, mode: BindingMode.OneWay);

        // The view model's CurrentTab flows into this page property, and its change callback is
        // what updates the sort field when the tab changes.
        SetBinding(CurrentTabProperty, nameof(ViewModel.CurrentTab));
    }

    /// <summary>
    /// Throws an invalid cast if BindingContext is set to any other type.
    /// </summary>
    private WeightsArchivePageViewModel ViewModel => (WeightsArchivePageViewModel)BindingContext;

    /// <summary>
    ///     Tapping header on Archived Weights page, need to navigate back to the page
    /// </summary>
    protected override async void HeaderTapped()
    {
        // Runs on async void, so an exception here is not observed by the caller.
        await Routing.RouteAsync(global::TormeVan.Maui.Features.Routing.Enums.Pages.BackCommand).ConfigureAwait(true);
    }

    #region Data Bindings

    public WeightsArchiveTabEnum CurrentTab
    {
        // The cast assumes the stored value is always a WeightsArchiveTabEnum.
        get => (WeightsArchiveTabEnum)GetValue(CurrentTabProperty)!;
        set => SetValue(CurrentTabProperty, value);
    }

    /// <summary>
    /// Changing the tab calls SetCurrentSortField with the new tab, so the sort field follows the
    /// selected tab. The callback does not run when the same value is set again.
    /// </summary>
    public static readonly BindableProperty CurrentTabProperty = BindableProperty.Create(
        nameof(CurrentTab),
        returnType: typeof(WeightsArchiveTabEnum),
        declaringType: typeof(WeightsArchivePage),
        propertyChanged: static (b, _, newValue) => ((WeightsArchivePage)b).SetCurrentSortField((WeightsArchiveTabEnum)newValue)
    );

    #endregion
}
