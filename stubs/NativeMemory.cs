// Device stand-in: the native memory that the simulated device and its record builders hand out.
// DeviceService keeps addresses in 32-bit ints, as it was built for a 32-bit process, so every
// block lies below 2 GB: it comes from anonymous mmap chunks asked for at low addresses. Blocks are
// never freed, as records handed out stay in use by their readers.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DeviceService
{
    internal static unsafe class NativeMemory
    {
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr mmap(IntPtr addr, UIntPtr length, int prot, int flags, int fd, IntPtr offset);

        [DllImport("libc", SetLastError = true)]
        private static extern int munmap(IntPtr addr, UIntPtr length);

        private const int PROT_READ_WRITE = 3;
        private const int MAP_PRIVATE_ANONYMOUS = 0x22;
        private const long Limit = 0x80000000L;
        private const long ChunkSize = 16L << 20;

        private static readonly object s_lock = new object();
        private static long s_hint = 0x10000000L;
        private static long s_next;
        private static long s_end;

        /// <summary>Zeroed memory, 16-byte aligned, below 2 GB.</summary>
        public static byte* Alloc(long size)
        {
            size = (size + 15) & ~15L;
            lock (s_lock)
            {
                while (s_next + size > s_end)
                {
                    long length = Math.Max(ChunkSize, size);
                    if (s_hint + length > Limit)
                        throw new OutOfMemoryException("no native memory left below 2 GB");
                    long chunk = (long)mmap((IntPtr)s_hint, (UIntPtr)(ulong)length, PROT_READ_WRITE, MAP_PRIVATE_ANONYMOUS, -1, IntPtr.Zero);
                    s_hint += length;
                    if (chunk == -1)
                        throw new OutOfMemoryException("mmap failed: " + Marshal.GetLastWin32Error());
                    if (chunk + length > Limit)
                    {
                        munmap((IntPtr)chunk, (UIntPtr)(ulong)length);
                        continue;
                    }
                    s_next = chunk;
                    s_end = chunk + length;
                }
                byte* block = (byte*)s_next;
                s_next += size;
                return block;
            }
        }

        public static byte* Copy(void* source, long size)
        {
            byte* block = Alloc(size);
            Buffer.MemoryCopy(source, block, size, size);
            return block;
        }

        /// <summary>A null-terminated UTF-8 copy of text; null stays null.</summary>
        public static sbyte* Utf8(string text)
        {
            if (text == null)
                return null;
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            byte* block = Alloc(bytes.Length + 1);
            Marshal.Copy(bytes, 0, (IntPtr)block, bytes.Length);
            return (sbyte*)block;
        }

        public static sbyte* CopyString(sbyte* text)
        {
            return text == null ? null : (sbyte*)Copy(text, Length(text) + 1);
        }

        public static string Text(sbyte* text)
        {
            return text == null ? null : new string(text, 0, Length(text), Encoding.UTF8);
        }

        /// <summary>The 32-bit form in which the records keep an address.</summary>
        public static uint Address(void* block)
        {
            return (uint)(ulong)block;
        }

        /// <summary>Copies a bounded string into a fixed char field of a record.</summary>
        public static void CopyTo(string text, sbyte* field, int capacity)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "");
            Marshal.Copy(bytes, 0, (IntPtr)field, Math.Min(bytes.Length, capacity - 1));
        }

        private static int Length(sbyte* text)
        {
            int length = 0;
            while (text[length] != 0)
                length++;
            return length;
        }
    }
}
