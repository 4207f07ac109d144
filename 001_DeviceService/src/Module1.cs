using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DeviceService
{
    /// <summary>
    /// String helpers for the device's native records.
    /// </summary>
    public static class Module1
    {
        /// <summary>
        /// Decodes a null-terminated UTF-8 string.
        /// </summary>
        public static unsafe String FromUtf8ToString(sbyte* param)
        {
            int length = 0;
            while (param[length] != 0)
            {
                length++;
            }
            return new String(param, 0, length, Encoding.UTF8);
        }

        /// <summary>
        /// The same, for an address kept in a 32-bit field.
        /// </summary>
        public static unsafe String FromUtf8ToString(uint param)
        {
            return FromUtf8ToString((sbyte*)param);
        }

        public static unsafe String FromAnsiToString(sbyte* param)
        {
            return Marshal.PtrToStringAnsi((IntPtr)param);
        }

        /// <summary>
        /// A native null-terminated ANSI copy of the string.
        /// </summary>
        public static unsafe sbyte* FromStringHandleToAnsi(String param)
        {
            return (sbyte*)Marshal.StringToHGlobalAnsi(param);
        }
    }
}
