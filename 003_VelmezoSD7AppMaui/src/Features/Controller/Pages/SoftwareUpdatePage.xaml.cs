/*
 * Page bound to an injected view model, with a helper that animates its scroll view to the end of
 * its content.
 */
using CommunityToolkit.Maui.Core;
using Velmezo.SD7.App.Maui.Features.Controller.ViewModels;
using System.Collections.Concurrent;
using CommunityToolkit.Maui.Services;
using Microsoft.Maui.Controls;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using Common.Logging;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Extensions;

namespace Velmezo.SD7.App.Maui.Features.Controller.Pages;
public partial class SoftwareUpdatePage : BasePage
{
    public SoftwareUpdatePage(SoftwareUpdatePageViewModel vm)
    {
        InitializeComponent();
        BindingContext = vm;
    }

    public void ScrollToBottomOfPage()
    {
        // Uses the full content height as the vertical offset, keeping the horizontal offset at
        // zero.
        scrView.ScrollToAsync(0, scrView.Content.Height, true);
    }
}
