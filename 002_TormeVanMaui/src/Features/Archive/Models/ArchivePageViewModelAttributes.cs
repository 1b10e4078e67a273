/*
 * Carries one Archive object, set once through the primary constructor and exposed through a
 * read-only property.
 */
using TormeVan.Core.Archives.DataModels;

namespace TormeVan.Maui.Features.Archive.Models;

public class ArchivePageViewModelAttributes(TormeVan.Core.Archives.DataModels.Archive archive)
{
    public TormeVan.Core.Archives.DataModels.Archive Archive { get; } = archive;
}
