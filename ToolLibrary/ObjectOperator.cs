/*
 * Makes deep copies by serialising an object to memory and reading it back. It also converts
 * between byte arrays and marshalled structures through pinned or unmanaged memory.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;

namespace ToolLibrary
{
    /// <summary>
    /// Deep copies through a binary serialisation round trip, and raw byte conversions of
    /// marshalled structures.
    /// </summary>
    public static class ObjectOperator
    {
        public static T Clone<T>(this T obj)
        {
            if (obj == null)
            {
                return default(T);
            }

            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Serialize throws if any object in the graph has a type that is not marked
                // [Serializable].
                formatter.Serialize(stream, obj);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        public static T ByteToStructure<T>(byte[] data)
        {
            // Pinning keeps the array in place while PtrToStructure reads from it; data must hold
            // at least Marshal.SizeOf(T) bytes.
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }

        public static byte[] StructureToByte(object obj)
        {
            byte[] data = new byte[Marshal.SizeOf(obj)];
            IntPtr ptr = Marshal.AllocHGlobal(data.Length);
            try
            {
                // false because the freshly allocated block holds no earlier structure whose
                // fields would need releasing.
                Marshal.StructureToPtr(obj, ptr, false);
                Marshal.Copy(ptr, data, 0, data.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return data;
        }
    }
}
