/*
 * Pairs an archive's header with its data; either may be null.
 */
using TormeVan.Farm.FarmObjects;

namespace TormeVan.Core.Archives.DataModels;

public class Archive
{
	public ArchiveHeader? Header { get; set; }
	public ArchiveData? Data { get; set; }
}
