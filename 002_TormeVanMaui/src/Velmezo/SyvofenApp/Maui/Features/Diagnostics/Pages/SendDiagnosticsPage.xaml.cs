/*
 * Builds the send-diagnostics page from an injected view model, handing it and the title to the
 * base page, then loading the XAML layout and binding it to that view model.
 */
using System.CodeDom.Compiler;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Common;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Application = Microsoft.Maui.Controls.Application;
using Color = Microsoft.Maui.Graphics.Color;
using Command = Microsoft.Maui.Controls.Command;
using ContentPage = Microsoft.Maui.Controls.ContentPage;
using GestureElement = MR.Gestures.GestureElement;
using IValueConverter = Microsoft.Maui.Controls.IValueConverter;

namespace Velmezo.SyvofenApp.Maui.Features.Diagnostics.Pages;

public partial class SendDiagnosticsPage : BasePage
{
    public SendDiagnosticsPage(SendDiagnosticsPageViewModel vm) : base(vm, "Send Diagnostics")
    {
        // Builds the XAML-declared controls so that the binding context set next reaches their
        // bindings.
        InitializeComponent();
        BindingContext = vm;
    }
}
