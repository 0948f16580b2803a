/*
 * Converts raw byte buffers into marshalled structs and reverses byte order when the host is
 * little-endian.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace BackupDataConverter.Analyze
{
    public static class MarshalUtils
    {
        public static T ByteArrayToStructure<T>(byte[] buf) where T : struct
        {
            // Pinning stops the GC from moving buf while PtrToStructure reads from its address,
            // and buf must hold at least Marshal.SizeOf(T) bytes.
            GCHandle handle = GCHandle.Alloc(buf, GCHandleType.Pinned);

            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }

        public static byte[] IfLittleEndianChangeByteOrder(byte[] buf)
        {
            if (BitConverter.IsLittleEndian)
            {
                // The whole array is reversed, so 00 00 01 2C becomes 2C 01 00 00, which
                // BitConverter reads as 300; on big-endian hosts the same array is returned.
                return buf.Reverse().ToArray();
            }
            return buf;
        }
    }

}
