using TormeVan.Common.Enums;
using TormeVan.Core.DataModels;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Utils.Mvvm;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Common.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Extensions.DependencyInjection;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Options;

namespace TormeVan.Maui.Features.BinOperations.Pages;


[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BinTransfersPage : BasePage
{
}
