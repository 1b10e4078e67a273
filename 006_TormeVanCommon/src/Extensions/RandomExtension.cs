/*
 * Makes a random 64-bit unsigned value by filling eight random bytes and reading them as a ulong.
 */
namespace TormeVan.Common.Extensions
{
    public static class RandomExtension
    {
        public static ulong NextUInt64(this Random rnd)
        {
            var buffer = new byte[sizeof(ulong)];
            rnd.NextBytes(buffer);

            return BitConverter.ToUInt64(buffer, 0);
        }
    }
}
