using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Mvvm.Input;
using Velmezo.SD7.App.Maui.Features.Dashboard.Controls;
using Velmezo.SD7.Parameters.Enums;
using Velmezo.SD7.Parameters.MainParameters;
using Velmezo.SD7.Parameters.UserPresetParameters;
using Microsoft.Maui.Controls;
using System;

namespace Velmezo.SD7.App.Maui.Features.Dashboard.Pages;

public partial class DashboardPage : BasePage
{
    private void TransitionToFieldModePressed(object? sender, EventArgs e)
    {
    }

    private void TransitionLatchModePressed(object? sender, EventArgs e)
    {
    }

}
