namespace TormeVan.Core.Communication
{
    /// <summary>
    /// Applies the controller's parameter replies to the parameter containers; it works from its
    /// construction on, so taking it as a dependency is what starts it.
    /// </summary>
    public interface IParsingEngine
    {
    }
}
