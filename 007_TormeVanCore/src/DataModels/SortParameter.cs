using System.ComponentModel;
using TormeVan.Common.Enums;

namespace TormeVan.Core.DataModels
{
    /// <summary>
    /// The sort method and direction a sort control hands to the list it sorts.
    /// </summary>
    public class SortParameter
    {
        public SortParameter(SortMethod sortMethod, ListSortDirection sortDirection)
        {
            SortMethod = sortMethod;
            SortDirection = sortDirection;
        }

        public SortMethod SortMethod { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }
}
