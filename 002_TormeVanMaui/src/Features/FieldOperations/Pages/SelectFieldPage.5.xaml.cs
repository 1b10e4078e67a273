using Acr.UserDialogs;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using TormeVan.Common;
using TormeVan.Farm.FarmObjects;

using TormeVan.Maui.Features.FieldOperations.Models;
using TormeVan.Maui.Utils;
using TormeVan.Maui.Utils.Mvvm;

#nullable disable


namespace TormeVan.Maui.Features.FieldOperations.Pages;

public partial class SelectFieldPage : BasePage
{

}
