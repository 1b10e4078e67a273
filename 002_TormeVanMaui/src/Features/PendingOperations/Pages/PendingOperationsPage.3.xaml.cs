using TormeVan.Maui.Features.PendingOperations.Controls;
using TormeVan.Maui.Features.PendingOperations.TemplateSelectors;
using TormeVan.Maui.Utils.Mvvm;
using TormeVan.Farm.FarmOperations;
using Microsoft.Maui.Controls;
using BaseOperation = TormeVan.Common.Shared.Sync.BaseSync.BaseOperation;

namespace TormeVan.Maui.Features.PendingOperations.Pages;

public partial class PendingOperationsPage : BasePage
{
    private static DataTemplate CreatePendingUefDeleteTemplate()
    {
        // The factory runs for each cell the list creates, so every cell gets its own view and
        // binding.
        return new DataTemplate(() =>
        {
            var view = new PendingUefDeleteView();
            // The cell's binding context is the pending item, so UnitSettings is looked up on the
            // nearest ancestor whose context is the page view model.
            view.SetBinding(
                BasePendingOperationView.UnitSettingsProperty,
                new Binding(
                    "UnitSettings",
                    source: new RelativeBindingSource(
                        RelativeBindingSourceMode.FindAncestorBindingContext,
                        typeof(PendingOperationsPageViewModel))));

            // ListView templates must yield a Cell.
            return new ViewCell { View = view };
        });
    }
}
