using System;

namespace TormeVan.Core.DataModels
{
    /// <summary>
    /// Represents the information about a page displayed in the application.
    /// </summary>
    public class PageInformation
    {
        /// <summary>
        /// OnTap and Details are optional. OnTap can still be replaced after construction, while
        /// the other values are fixed.
        /// </summary>
        public PageInformation(string title, string iconSource, Action onTap = null, string details = null)
        {
            Title = title;
            IconSource = iconSource;
            OnTap = onTap;
            Details = details;
        }

        public Action OnTap { get; set; }
        public string Title { get; }
        public string IconSource { get; }
        public string Details { get; }
    }
}
