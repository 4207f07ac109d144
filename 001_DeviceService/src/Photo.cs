/*
 * Builds a Photo from a native 60-byte record by reading its enums, ids, sizes and duration at
 * fixed offsets. It turns the two string pointers into strings and the picture bytes into a
 * Bitmap. Parse resets the fields through Clear before filling them and keeping the record
 * pointer. PhotosData uses op_Equality, which compares the parsed metadata, for its membership and
 * difference tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DeviceService
{
    public class Photo
    {
        public AlbumType albumType;

        public PhotoType photoType;

        public PhotoExtName extName;

        public string albumUUID;

        public int photoId;

        public long dateCreated;

        public long imageSize;

        public int dataSize;

        public double duration;

        public string remotePath;

        public Bitmap picData;

        /// <summary>
        /// Address of the native record last parsed; only the pointer is kept, so it is usable only
        /// while that memory stays alive.
        /// </summary>
        public unsafe Photos* sourceData;

        public unsafe Photo(Photos* param)
        {
            this.Parse(param);
        }
        /// <summary>
        /// Resets the strings to empty, the numbers to zero and the Bitmap to null; the three enum
        /// fields and sourceData keep their values.
        /// </summary>
        public void Clear()
        {
            this.albumUUID = "";
            this.photoId = 0;
            this.dateCreated = 0L;
            this.imageSize = 0L;
            this.dataSize = 0;
            this.duration = 0.0;
            this.remotePath = "";
            this.picData = null;
        }
        /// <summary>
        /// Copies length bytes from native memory into a managed array and decodes them as an
        /// image. A length of 0, or bytes that are not a supported image, make Bitmap raise
        /// ArgumentException, which is rethrown. A negative length fails during allocation, before
        /// the try.
        /// </summary>
        public static unsafe Bitmap BytesToBitmap(byte* data, int length)
        {
            byte[] array = new byte[length];
            for (int num = 0; num < length; num++)
            {
                array[num] = data[num];
            }
            Bitmap result;
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(array);
            try
            {
                // The outer Bitmap is a copy so the returned image does not keep the stream alive;
                // GDI+ needs the source stream open for a bitmap built straight from it, so that
                // one is disposed once copied.
                Bitmap source = new Bitmap(memoryStream);
                Bitmap bitmap = new Bitmap(source);
                source.Dispose();
                result = bitmap;
            }
            catch (System.ArgumentNullException ex)
            {
                throw ex;
            }
            catch (System.ArgumentException ex4)
            {
                throw ex4;
            }
            finally
            {
                memoryStream.Close();
            }
            return result;
        }

        /// <summary>
        /// True when the album UUID, id, creation time, both sizes, duration and remote path all
        /// match; the enum fields and picture data are not compared.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool op_Equality(Photo param)
        {
            bool result;
            bool flag = param.albumUUID == this.albumUUID && param.photoId == this.photoId && param.dateCreated == this.dateCreated && param.imageSize == this.imageSize && param.dataSize == this.dataSize && param.duration == this.duration && param.remotePath == this.remotePath;
            if (flag)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Parse(Photos* param)
        {
            this.Clear();
            string text = "";
            // Record layout: ints at 0, 4 and 8 for the album, photo and extension types, the UUID
            // pointer at 12, id at 16, longs at 24 and 32, dataSize at 40, the double at 44, the
            // path pointer at 52 and the picture pointer at 56.
            uint num = (uint)(*(int*)((byte*)param + 12));
            string text2;
            // A null pointer yields an empty string instead of being converted.
            if (num == 0U)
            {
                text2 = "";
            }
            else
            {
                text2 = Module1.FromUtf8ToString(num);
            }
            this.albumUUID = text2;
            this.albumType = (AlbumType)(*(int*)((byte*)param));
            this.extName = (PhotoExtName)(*(int*)((byte*)param + 8));
            this.photoType = (PhotoType)(*(int*)((byte*)param + 4));
            this.photoId = *(int*)((byte*)param + 16);
            this.dateCreated = *(long*)((byte*)param + 24);
            this.imageSize = *(long*)((byte*)param + 32);
            this.dataSize = *(int*)((byte*)param + 40);
            this.duration = *(double*)((byte*)param + 44);
            uint num2 = (uint)(*(int*)((byte*)param + 52));
            if (num2 == 0U)
            {
                text = "";
            }
            else
            {
                text = Module1.FromUtf8ToString(num2);
            }
            this.remotePath = text;
            // dataSize sets how many picture bytes are copied, so a record with dataSize 0 makes
            // Parse throw here.
            this.picData = Photo.BytesToBitmap((byte*)(*(int*)((byte*)param + 56)), *(int*)((byte*)param + 40));
            this.sourceData = param;
            Logger.GetInstance().logMessage(string.Format("Parse Photo", new object[0]));
            return true;
        }
    }
}
