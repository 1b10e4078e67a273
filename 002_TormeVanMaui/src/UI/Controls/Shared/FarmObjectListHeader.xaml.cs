/*
 * Exposes a list header's settings as bindable properties so a page can bind a title, background
 * color, sort options, sort direction, selected filter, an editing flag and commands for sort
 * changes and adding items. Each property is a static BindableProperty paired with a wrapper that
 * reads and writes it through GetValue and SetValue.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using TormeVan.Common.Enums;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace TormeVan.Maui.UI.Controls.Shared;

public partial class FarmObjectListHeader
{
  public FarmObjectListHeader()
  {
    // Builds the children declared in the control's XAML, so it must run before any of them are
    // used.
    InitializeComponent();
  }

  /// <summary>
  /// No default value is given, so SortFilters reads null until a page sets or binds it.
  /// </summary>
  public static readonly BindableProperty SortFiltersProperty = BindableProperty.Create(
    nameof(SortFilters),
    typeof(IEnumerable<SortMethod>),
    typeof(FarmObjectListHeader));

  public IEnumerable<SortMethod> SortFilters
  {
    get => (IEnumerable<SortMethod>)GetValue(SortFiltersProperty);
    set => SetValue(SortFiltersProperty, value);
  }

  /// <summary>
  /// With no default given, the property starts at default(ListSortDirection), which is Ascending.
  /// </summary>
  public static readonly BindableProperty SortDirectionProperty = BindableProperty.Create(
    nameof(SortDirection),
    typeof(ListSortDirection),
    typeof(FarmObjectListHeader));

  public ListSortDirection SortDirection
  {
    get => (ListSortDirection)GetValue(SortDirectionProperty);
    set => SetValue(SortDirectionProperty, value);
  }

  /// <summary>
  /// Uses the default one-way binding mode, so a value set inside the control reaches a bound
  /// source only if the binding asks for two-way.
  /// </summary>
  public static readonly BindableProperty SelectedFilterProperty = BindableProperty.Create(
    nameof(SelectedFilter),
    typeof(SortMethod),
    typeof(FarmObjectListHeader));

  public SortMethod SelectedFilter
  {
    get => (SortMethod)GetValue(SelectedFilterProperty);
    set => SetValue(SelectedFilterProperty, value);
  }

  public static readonly BindableProperty SortChangedCommandProperty = BindableProperty.Create(
    nameof(SortChangedCommand),
    typeof(ICommand),
    typeof(FarmObjectListHeader));

  public ICommand SortChangedCommand
  {
    get => (ICommand)GetValue(SortChangedCommandProperty);
    set => SetValue(SortChangedCommandProperty, value);
  }

  public static readonly BindableProperty AddNewCommandProperty = BindableProperty.Create(
    nameof(AddNewCommand),
    typeof(ICommand),
    typeof(FarmObjectListHeader));

  public ICommand AddNewCommand
  {
    get => (ICommand)GetValue(AddNewCommandProperty);
    set => SetValue(AddNewCommandProperty, value);
  }

  /// <summary>
  /// Unset, this reads false.
  /// </summary>
  public static readonly BindableProperty AllowEditingProperty = BindableProperty.Create(
    nameof(AllowEditing),
    typeof(bool),
    typeof(FarmObjectListHeader));

  public bool AllowEditing
  {
    get => (bool)GetValue(AllowEditingProperty);
    set => SetValue(AllowEditingProperty, value);
  }

  /// <summary>
  /// Color is a class, so an unset value reads null rather than any color.
  /// </summary>
  public static readonly BindableProperty BackgroundColorValueProperty = BindableProperty.Create(
    nameof(BackgroundColorValue),
    typeof(Color),
    typeof(FarmObjectListHeader));

  public Color BackgroundColorValue
  {
    get => (Color)GetValue(BackgroundColorValueProperty);
    set => SetValue(BackgroundColorValueProperty, value);
  }

  public static readonly BindableProperty TitleProperty = BindableProperty.Create(
    nameof(Title),
    typeof(string),
    typeof(FarmObjectListHeader));

  public string Title
  {
    get => (string)GetValue(TitleProperty);
    set => SetValue(TitleProperty, value);
  }
}
