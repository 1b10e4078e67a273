/*
 * Generic extension that bounds any comparable value to an inclusive range by CompareTo.
 */
using System;

namespace TormeVan.Common.Extensions
{
    public static class ClampExtension
    {
        public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T>
        {
            return value.CompareTo(min) < 0 ? min : value.CompareTo(max) > 0 ? max : value;
        }
    }
}
