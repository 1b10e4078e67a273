/*
 * Builds the restore page by passing its view model and "Restore" to the base constructor, then
 * loading the XAML.
 */
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using Microsoft.Maui.Controls;

namespace TormeVan.Maui.Features.Controller.Pages;

/// <summary>
/// コントローラー復元ページ
/// </summary>
public partial class RestoreControllerPage
{
    #region Constructor

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="vm">ViewModel</param>
    public RestoreControllerPage(RestoreControllerPageViewModel vm)
        : base(vm, "Restore")
    {
        InitializeComponent();
        // Set after InitializeComponent so the loaded controls inherit this view model for their
        // bindings.
        BindingContext = vm;
    }

    #endregion
}
