using TormeVan.Maui.Features.FieldOperations.Enums;
using TormeVan.Maui.Utils;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;

namespace TormeVan.Maui.Features.FieldOperations.Pages;

public partial class SelectFieldPage : BasePage
{
    /// <summary>
    /// The page takes all its state from the view model, so every control below is bound or wired
    /// to that one instance.
    /// </summary>
    public SelectFieldPage(SelectFieldPageViewModel vm)
    {
        // The `as` cast gives a null command when ApplySortPressedCommand is not a
        // RelayCommand<SortParameter>. The picker shares SortFilters and CurrentSortFilter with
        // the picker bound further down.
        this.CreatePageTitleBar(new PageTitleBarConfig
        {
            PrimaryText = "Select Field",
            SetBackButton = true,
            SetSettingsButton = false,
            SetReplayButton = false,
            SetHomeButton = false,
            SetContextMenuButton = false,
            ClientFilterButtonCommand =
                vm.ApplySortPressedCommand as CommunityToolkit.Mvvm.Input.RelayCommand<SortParameter>,
            ClientFilterButtonPicker = new PickerConfig<SortMethod>
                { Items = vm.SortFilters, CurrentItem = vm.CurrentSortFilter, PickerTitle = "Select a sort filter" }
        });

        // Named XAML controls exist only after this call, so all wiring that uses them must come
        // after it.
        InitializeComponent();

        // Each tab's IsSelected comes from CurrentTab through its own comparison. Only the tab
        // whose enum value matches is shown as selected.
        TabBtnClients.Command = vm.ClientsTabSelectedCommand;
        TabBtnClients.BindingContext = vm;
        TabBtnClients.Bind(
            VelmezoTabButton.IsSelectedProperty,
            nameof(SelectFieldPageViewModel.CurrentTab),
            converter: new LambdaConverter<FieldsTabEnum, bool>(x => x == FieldsTabEnum.Clients));
        
        TabBtnFarms.Command = vm.FarmsTabSelectedCommand;
        TabBtnFarms.BindingContext = vm;
        TabBtnFarms.Bind(
            VelmezoTabButton.IsSelectedProperty,
            nameof(SelectFieldPageViewModel.CurrentTab),
            converter: new LambdaConverter<FieldsTabEnum, bool>(x => x == FieldsTabEnum.Farms));
        
        TabBtnFields.Command = vm.FieldsTabSelectedCommand;
        TabBtnFields.BindingContext = vm;
        TabBtnFields.Bind(
            VelmezoTabButton.IsSelectedProperty,
            nameof(SelectFieldPageViewModel.CurrentTab),
            converter: new LambdaConverter<FieldsTabEnum, bool>(x => x == FieldsTabEnum.Fields));
        
        // SortFilters supplies the choices, and the selected sort method and direction follow the
        // view model's current values.
        PickerCurrentStocLocation.Bind(
            TxtPicker.ItemsProperty,
            nameof(SelectFieldPageViewModel.SortFilters));

        PickerCurrentStocLocation.Bind(
            TxtPicker.SelectedItemProperty,
            nameof(SelectFieldPageViewModel.CurrentSortFilter));
        
        PickerCurrentStocLocation.Bind(
            SortTypePicker.SelectedItemProperty,
            nameof(SelectFieldPageViewModel.CurrentSortDirection));

        SearchButton.BindingContext = vm;
        SearchButton.Command = vm.SearchCommand;

        BtnAdd.BindingContext = vm;
        // The Add button is hidden unless AllowEditing is true.
        BtnAdd.Bind(
            VisualElement.IsVisibleProperty,
            nameof(SelectFieldPageViewModel.AllowEditing));
        BtnAdd.Command = vm.AddCommand;

        // Both the shown entries and the picked entry come from the view model, so a tab change or
        // search shows up when CurrentList changes.
        lstView.BindingContext = vm;
        lstView.Bind(
            ItemsView.ItemsSourceProperty,
            nameof(SelectFieldPageViewModel.CurrentList));
        lstView.Bind(
            SelectableItemsView.SelectedItemProperty,
            nameof(SelectFieldPageViewModel.SelectedItem));
    }
}
