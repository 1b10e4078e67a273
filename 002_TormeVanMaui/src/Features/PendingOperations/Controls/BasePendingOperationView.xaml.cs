/*
 * Exposes an IUnitSettings value as a bindable property on a Grid whose layout comes from compiled
 * XAML, so a parent can bind settings into the view.
 */
using TormeVan.Common;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace TormeVan.Maui.Features.PendingOperations.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePendingOperationView : Grid
    {
        /// <summary>
        /// Defaults to null and binds one-way, so the source pushes settings into the view and
        /// never back.
        /// </summary>
        public static readonly BindableProperty UnitSettingsProperty = BindableProperty.Create(
            nameof(UnitSettings),
            typeof(IUnitSettings),
            typeof(BasePendingOperationView),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public BasePendingOperationView()
        {
            InitializeComponent();
        }

        public IUnitSettings UnitSettings
        {
            get { return (IUnitSettings)GetValue(UnitSettingsProperty); }
            set { SetValue(UnitSettingsProperty, value); }
        }
    }
}
