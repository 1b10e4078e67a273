namespace TormeVan.Core.OAuthProviders;

/// <summary>
/// Raised when a call needs access that the user has not granted yet.
/// </summary>
public class AccessRequiredEventArgs : EventArgs
{
}
