using TormeVan.Common.Enums;
using TormeVan.Cloud.DataModels.Map;
using TormeVan.Core.ConfigOptions;
using TormeVan.Core.DataModels;
using TormeVan.Core.Interfaces;
using TormeVan.Core.Utilities;
using TormeVan.Farm.FarmObjects;
using TormeVan.Farm.FarmObjects.DataModels;
using TormeVan.Maui.Features.BinOperations.ViewModels;
using TormeVan.Maui.Infrastructure.Interfaces;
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
