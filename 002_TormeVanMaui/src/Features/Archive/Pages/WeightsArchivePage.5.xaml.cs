using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Core.Primitives;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using TormeVan.Farm;
using TormeVan.Farm.FarmObjects;
using TormeVan.Maui.Utils.Mvvm;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Controls.Xaml;
using Rect = Microsoft.Maui.Graphics.Rect;
using Size = Microsoft.Maui.Graphics.Size;
using VisualElement = Microsoft.Maui.Controls.VisualElement;
using View = Microsoft.Maui.Controls.View;

namespace TormeVan.Maui.Features.Archive.Pages
{
	[global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Features/Archive/Pages/WeightsArchivePage.xaml")]
	public partial class WeightsArchivePage : global::TormeVan.Maui.Utils.Mvvm.BasePage
	{
	}
}
