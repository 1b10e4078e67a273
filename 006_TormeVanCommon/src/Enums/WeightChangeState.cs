/*
 * Direction of a weight change; Same is 0 and the default.
 */
namespace TormeVan.Common.Enums
{
    public enum WeightChangeState
    {
        Same = 0,
        Decreasing = 1,
        Increasing = 2,
    }
}
