/*
 * Plain data holder for one file's name, modification time and download flag.
 */
using System;

namespace Velmezo.SD7.App.Maui
{
    public class ControllerFileInfo
    {
        public string FileName { get; set; }

        public DateTime? LastModifiedDate { get; set; }

        public bool NotDownloaded { get; set; }
    }
}
