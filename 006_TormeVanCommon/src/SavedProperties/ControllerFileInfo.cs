/*
 * Describes one controller file: its name, optional modification time and download flag.
 */
using System;

namespace TormeVan.Common.SavedProperties
{
	public class ControllerFileInfo
	{
		public string FileName { get; set; }
		public DateTime? LastModifiedDate { get; set; }
		public bool NotDownloaded { get; set; }
	}
}
