/*
 * Holds a file's name, optional last-modified date and not-downloaded flag.
 */
using System;

namespace TormeVan.Maui;

public class ControllerFileInfo
{
    public string FileName { get; set; }
    public DateTime? LastModifiedDate { get; set; }
    public bool NotDownloaded { get; set; }
}
