namespace TormeVan.Maui.Utils;

/// <summary>
/// Reads the navigation arguments that BasePageViewModel.NavigateAsync puts in a Shell query.
/// </summary>
public static class UriHelper
{
    public static bool IsGoingBack(IDictionary<string, object> query)
        => query != null && query.TryGetValue("__GOBACK__", out var back) && back is true;

    public static T GetData<T>(IDictionary<string, object> query)
        => query != null && query.TryGetValue("__DATA__", out var data) && data is T value ? value : default;
}
