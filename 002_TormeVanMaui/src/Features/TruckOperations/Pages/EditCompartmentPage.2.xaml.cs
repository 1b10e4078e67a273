using TormeVan.Maui.Utils.Mvvm;

namespace TormeVan.Maui.Features.TruckOperations.Pages;

public partial class EditCompartmentPage : BasePage
{
    /// <summary>
    /// Services are resolved through the static ServiceCollection, since the XAML page is built
    /// without constructor injection; the null-forgiving operator assumes both are registered.
    /// </summary>
    public EditCompartmentPage() : base(ServiceCollection.GetService<IServiceCollectionSingletonOptions>()!, ServiceCollection.GetService<IServiceCollectionTransientOptions>()!)
    {

    }
}
