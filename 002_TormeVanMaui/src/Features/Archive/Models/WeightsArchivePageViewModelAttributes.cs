/*
 * Carries one Archive, set at construction and exposed through a read-only property.
 */
namespace TormeVan.Maui.Features.Archive.Models;

public class WeightsArchivePageViewModelAttributes(TormeVan.Core.Archives.DataModels.Archive archive)
{
    public TormeVan.Core.Archives.DataModels.Archive Archive { get; } = archive;
}
