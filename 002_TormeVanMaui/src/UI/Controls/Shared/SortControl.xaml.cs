using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System.ComponentModel;
using TormeVan.Common.Enums;
using System.Linq;
using TormeVan.Core.DataModels;

namespace TormeVan.Maui.UI.Controls.Shared;

public partial class SortControl : ContentView
{
    #region Properties and public variables    

    /// <summary>
    /// One instance is reused for every SortChangedCommand call and its fields are overwritten each
    /// time, so a receiver that keeps the reference will see later changes.
    /// </summary>
    private SortParameter _sortParameter = new (SortMethod.Name, ListSortDirection.Ascending);

    private Command _sortOrderButtonCommand;

    // Used to pass in a collection of values from the parameters.
    public List<NamedFilter> NamedFilters { get; set; }

    public Color TextColorValue
    {
        get => (Color)GetValue(TextColorValueProperty);
        set => SetValue(TextColorValueProperty, value);
    }

    public ICommand SortChangedCommand
    {
        get => (ICommand)GetValue(SortChangedCommandProperty);
        set => SetValue(SortChangedCommandProperty, value);
    }
                
    public NamedFilter CurrentNamedFilter
    {
        get => (NamedFilter)GetValue(CurrentNamedFilterProporty);
        set => SetValue(CurrentNamedFilterProporty, value);
    }
    
    public SortMethod SelectedFilter
    {
        get => (SortMethod)GetValue(SelectedFilterProperty);
        set => SetValue(SelectedFilterProperty, value);
    }

    public IEnumerable<SortMethod> SortFilters
    {
        get => (IEnumerable<SortMethod>)GetValue(SortFiltersProperty);
        set => SetValue(SortFiltersProperty, value);
    }

    public ListSortDirection SortDirection
    {
        get => (ListSortDirection)GetValue(SortDirectionProperty);
        set => SetValue(SortDirectionProperty, value);
    }

    /// <summary>
    /// Changing this value selects a sort method. The change callback copies the method into
    /// SelectedFilter and raises SortChangedCommand.
    /// </summary>
    public static readonly BindableProperty CurrentNamedFilterProporty =
        BindableProperty.Create(nameof(CurrentNamedFilter), typeof(NamedFilter), typeof(SortControl), 
            null, BindingMode.OneWay, null, SelectedNamedFilterPropertyChanged);

    /// <summary>
    /// Assigning this rebuilds NamedFilters, the picker's items source.
    /// </summary>
    public static readonly BindableProperty SortFiltersProperty =
        BindableProperty.Create(nameof(SortFilters), typeof(IEnumerable<SortMethod>), typeof(SortControl), 
            null, BindingMode.OneWay, null, InitializeNamedSortFilters);

    public static readonly BindableProperty SelectedFilterProperty =
        BindableProperty.Create(nameof(SelectedFilter), typeof(SortMethod), typeof(SortControl), SortMethod.Name, BindingMode.TwoWay);

    public static readonly BindableProperty SortChangedCommandProperty =
        BindableProperty.Create(nameof(SortChangedCommand), typeof(ICommand), typeof(SortControl), 
            null, BindingMode.OneWay);

    /// <summary>
    /// The change callback only swaps the button icon. It does not raise SortChangedCommand, so
    /// setting this from a binding does not notify the receiver.
    /// </summary>
    public static readonly BindableProperty SortDirectionProperty =
        BindableProperty.Create(nameof(SortDirection), typeof(ListSortDirection), typeof(SortControl), ListSortDirection.Ascending, BindingMode.TwoWay, propertyChanged: SortDirectionPropertyChanged);

    public static readonly BindableProperty TextColorValueProperty =
        BindableProperty.Create(nameof(TextColorValue), typeof(Color), typeof(SortControl), Colors.Black, BindingMode.OneWay);
    #endregion

    #region Constructors and destructors
    public SortControl()
    {
        InitializeComponent();

        // The command is created in code because the button is a named XAML element, which is
        // available only after InitializeComponent.
        _sortOrderButtonCommand = new Command(SortOrderButtonPressed);
        SortOrderButton.ButtonCommand = _sortOrderButtonCommand;
        // This is the same glyph that UpdateSortDirectionIcon uses for Ascending, which matches
        // the default SortDirection. The callback does not run for the default value, so the icon
        // is set here.
        SortOrderButton.IconSource = "\uF15D";
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Call when the selected sort method has been changed.
    /// </summary>
    private static void SelectedNamedFilterPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // A null selection, for example while the picker's items are replaced, reports nothing and
        // leaves SelectedFilter and _sortParameter unchanged.
        if (newValue is null)
            return;

        (bindable as SortControl)?.FilterSelected(((NamedFilter)newValue).Filter);
    }

    /// <summary>
    /// Call when the sort direction has been changed.
    /// </summary>
    private static void SortDirectionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        (bindable as SortControl)?.UpdateSortDirectionIcon((ListSortDirection)newValue);
    }

    /// <summary>
    /// Called when a filter from the selection list/picker is selected.
    /// </summary>
    /// <param name="sortMethod">The selected sort method.</param>
    private void FilterSelected(SortMethod sortMethod)
    {
        SelectedFilter = sortMethod;
        _sortParameter.SortMethod = sortMethod;
        // The current direction is sent with the new method, so picking a method never resets the
        // order.
        _sortParameter.SortDirection = SortDirection;
        SortChangedCommand?.Execute(_sortParameter);
    }

    /// <summary>
    /// Updates the sort order button icon with the correct icon based on the direction.
    /// </summary>
    /// <param name="sortDirection"></param>
    private void UpdateSortDirectionIcon(ListSortDirection sortDirection)
    {
        switch (sortDirection)
        {
            case ListSortDirection.Ascending:
                SortOrderButton.IconSource = "\uF15D";
                break;
            case ListSortDirection.Descending:
            // Any value other than Ascending is shown with the descending icon.
            default:
                SortOrderButton.IconSource = "\uF15E";
                break;
        };
    }

    /// <summary>
    /// Called when the sort order button is pressed.
    /// </summary>
    private void SortOrderButtonPressed()
    {
        // Flipping SortDirection first fires SortDirectionPropertyChanged, so the icon is updated
        // before the command runs. The command then reports the new direction with the method
        // taken from SelectedFilter.
        SortDirection = SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
        _sortParameter.SortMethod = SelectedFilter;
        _sortParameter.SortDirection = SortDirection;
        SortChangedCommand?.Execute(_sortParameter);
    }

    /// <summary>
    /// Called when the available sort methods are set. The primary function of this method is to load them into the list of named filters.
    /// </summary>
    /// <param name="bindable">Bindable control.</param>
    /// <param name="oldValue">The old value which is being replaced.</param>
    /// <param name="newValue">The new value which is being applied.</param>
    private static void InitializeNamedSortFilters(BindableObject bindable, object oldValue, object newValue)
    {
        // A null value, or one that is not a sequence of SortMethod, leaves the existing
        // NamedFilters list in place.
        if (newValue is not IEnumerable<SortMethod> sortMethods)
            return;

        var newItems = new List<NamedFilter>();
        // Each SortMethod becomes one NamedFilter in the same order. An empty sequence gives an
        // empty list, which leaves the picker with no items.
        newItems.AddRange(sortMethods.Select(filter => new NamedFilter(filter)));

        (bindable as SortControl).NamedFilters = newItems;

        (bindable as SortControl).OnPropertyChanged(nameof(NamedFilters));
    }
    #endregion
}
