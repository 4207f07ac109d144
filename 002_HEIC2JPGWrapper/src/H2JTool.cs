/*
 * Keeps a conversion quality (50 unless given) and passes it with a source and a target path to
 * Module1.heif2jpg when Convert is called. A separate static helper writes a raw signed-byte
 * buffer to a file, replacing any existing file at that path.
 */
using System;

namespace HEIC2JPGWrapper
{
    public class H2JTool : IDisposable
    {
       /// <summary>
       /// Read on every Convert call, so changing it later affects later conversions.
       /// </summary>
       public int convertQuality;
       public H2JTool(int quality) {
            this.convertQuality = quality;
        }
       public H2JTool() {
          this.convertQuality =50;
      }

        #region 转换方法        
        public unsafe int Convert(string fromPath, string toPath)
        {
                Module1.heif2jpg(Module1.FromStringHandleToUnicode(fromPath), Module1.FromStringHandleToUnicode(toPath),convertQuality);
                // Always returns 1, because nothing returned by heif2jpg is read.
                return 1;
        }         
        #endregion

        public unsafe static void Bytes2File(sbyte* buff, int buffLength,string savePath)
        {
            // The old file is removed first because FileMode.CreateNew throws if the path already
            // exists.
            if (System.IO.File.Exists(savePath))
            {
                System.IO.File.Delete(savePath);
            }
            System.IO.FileStream fs = new System.IO.FileStream(savePath, System.IO.FileMode.CreateNew);
            System.IO.BinaryWriter w = new System.IO.BinaryWriter(fs);
            try
            {
                // 开始写入
                for (int i = 0; i < buffLength; i++)
                {
                    // Writes one byte per element, so buffLength 3 writes buff[0] to buff[2];
                    // buffLength must not exceed the buffer's real length.
                    w.Write(buff[i]);
                }
            }
            finally
            {
                // Closing the writer also closes fs, so the second Close has no further effect.
                w.Close();
                fs.Close();
            }
        }

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
bool disposing)
        {
        }

        public void Dispose()
        {
            // 不要更改此代码。清理代码放入以上 Dispose(bool disposing) 中。
            Dispose(true);
            GC.SuppressFinalize(this);
        }        

    }
}
