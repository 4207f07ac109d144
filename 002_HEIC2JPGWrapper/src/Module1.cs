using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace HEIC2JPGWrapper
{
    /// <summary>
    /// The conversion hands on to libheif's converter, heif-convert (Debian's libheif-examples).
    /// </summary>
    public static class Module1
    {
        /// <summary>
        /// A native null-terminated UTF-16 copy of the string.
        /// </summary>
        public static unsafe char* FromStringHandleToUnicode(string param)
        {
            return (char*)Marshal.StringToHGlobalUni(param);
        }

        /// <summary>
        /// Converts the HEIC file at from to a JPEG at to, with the given JPEG quality, and waits
        /// for the converter to end.
        /// </summary>
        public static unsafe void heif2jpg(char* from, char* to, int quality)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("heif-convert",
                String.Format("-q {0} \"{1}\" \"{2}\"", quality, new String(from), new String(to)));
            startInfo.UseShellExecute = false;
            using (Process process = Process.Start(startInfo))
            {
                process.WaitForExit();
            }
        }
    }
}
