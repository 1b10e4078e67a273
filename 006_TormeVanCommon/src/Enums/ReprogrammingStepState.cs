/*
 * Reprogramming step states, from Init (0) to Fail (3).
 */
namespace TormeVan.Common.Enums
{
    public enum ReprogrammingStepState
    {
        Init,
        Running,
        Success,
        Fail
    }
}
