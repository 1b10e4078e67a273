using System.Runtime.InteropServices;

namespace TormeVan.Common
{
    /// <summary>
    /// Copies blittable or marshalable structs to and from raw bytes using the marshaller's layout
    /// for the type.
    /// </summary>
    public static class ByteStructConvert
    {
        /// <summary>
        /// Convert an array of bytes to a struct
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static T ByteArrayToStructure<T>(this byte[] bytes) where T : struct
        {
            // The array is pinned so the GC cannot move it while the marshaller reads from its
            // address. The array must hold at least Marshal.SizeOf(T) bytes.
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            var r = Marshal.PtrToStructure(
                handle.AddrOfPinnedObject(),
                typeof(T));
            // The handle is freed only on the success path; if PtrToStructure throws, the pin
            // stays in place.
            handle.Free();
            return (T)r;
        }

        /// <summary>
        /// Convert a struct to an array of bytes
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] StructureToByteArray(this object data)
        {
            // allocate bytes
            int rawsize = Marshal.SizeOf(data);
            // The size comes from the marshalled layout, which can differ from the managed size
            // when the struct has marshalling attributes.
            var rawdatas = new byte[rawsize];

            // allocate a byte array for reading the data from the struct
            var handle = Marshal.AllocHGlobal(rawsize);

            // copies data from struct to IntPtr, allocated above
            Marshal.StructureToPtr(data, handle, false);

            // copies data from IntPtr to a byte array, so you can send it of nearly any type.
            Marshal.Copy(handle, rawdatas, 0, rawsize);
            // Unmanaged memory is not collected by the GC and has to be freed explicitly after the
            // copy.
            Marshal.FreeHGlobal(handle);

            return rawdatas;
        }
    }
}
