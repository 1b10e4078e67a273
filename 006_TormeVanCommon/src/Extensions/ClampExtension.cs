/*
 * Clamps any comparable value into the inclusive range min to max, returning the nearer bound when
 * outside.
 */
namespace TormeVan.Common.Extensions
{
    public static class ClampExtension
    {
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            else if (val.CompareTo(max) > 0) return max;
            else return val;
        }
    }
}
