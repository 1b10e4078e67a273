/*
 * Two navigation stacks: Permissions is value 0 and Main is 1.
 */
namespace TormeVan.Common.Enums
{
    public enum NavStack
    {
        Permissions,
        Main
    }
}
