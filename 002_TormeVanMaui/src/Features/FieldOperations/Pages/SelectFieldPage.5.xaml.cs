using Acr.UserDialogs;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using TormeVan.Common;
using TormeVan.Common.Collections;
using TormeVan.Farm.FarmObjects;
using TormeVan.Parameters.Fields;

using TormeVan.Maui.Features.Configuration.Pages;
using TormeVan.Maui.Features.FieldOperations.Models;
using TormeVan.Maui.Resources.Fonts;
using TormeVan.Maui.Resources.Strings;
using TormeVan.Maui.Services;
using TormeVan.Maui.Services.CloudGroups;
using TormeVan.Maui.Utils;
using TormeVan.Maui.Utils.Controls;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Maui.Utils.Mvvm.DispatcherExtensions;

#nullable disable


namespace TormeVan.Maui.Features.FieldOperations.Pages;

public partial class SelectFieldPage : BasePage
{

}
