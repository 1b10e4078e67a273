// Stand-in for the CommunityToolkit.Maui package (not served here): its Core.Extensions namespace,
// which 002 imports, with ToObservableCollection.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Core.Extensions;

public static class ObservableCollectionExtensions
{
    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new(source);
}
