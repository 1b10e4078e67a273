/*
 * Holds an archive error code together with a name and a UTC close time.
 */
using TormeVan.Core.Archives.Enums;

namespace TormeVan.Core.Archives.DataModels;

public class ArchiveResult
{
	public ArchiveError Error { get; set; }
	public string? Name { get; set; }
	public DateTime CloseDateTimeUtc { get; set; }
}
