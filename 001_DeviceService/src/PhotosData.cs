/*
 * Collects Photo objects parsed from a native block and offers membership and difference tests
 * built on Photo.op_Equality. Parse creates one Photo per record, so each photo's Bitmap is
 * decoded while the list is filled.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DeviceService
{
    public class PhotosData
    {
        public System.Collections.Generic.List<Photo> photos;

        public PhotosData()
        {
            this.photos = new System.Collections.Generic.List<Photo>();
        }
        public void Clear()
        {
            this.photos.Clear();
        }

        /// <summary>
        /// Returns a new set holding this set's photos that param lacks, in their original order
        /// and keeping duplicates. An empty set returns early without reading param.
        /// </summary>
        public PhotosData op_Subtraction(PhotosData param)
        {
            PhotosData result;
            bool flag = this.photos.Count == 0;
            if (flag)
            {
                result = new PhotosData();
            }
            else
            {
                PhotosData photosData = new PhotosData();
                System.Collections.Generic.List<Photo>.Enumerator enumerator = this.photos.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        Photo current = enumerator.Current;
                        bool flag2 = !param.Contains(current);
                        if (flag2)
                        {
                            photosData.photos.Add(current);
                        }
                    }
                    while (enumerator.MoveNext());
                }
                result = photosData;
            }
            return result;
        }
        public void Add(Photo param)
        {
            this.photos.Add(param);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Contains(Photo param)
        {
            System.Collections.Generic.List<Photo>.Enumerator enumerator = this.photos.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Photo current = enumerator.Current;
                if (param.op_Equality(current))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The block holds the array pointer at offset 4 and the count at offset 8. Parsed photos
        /// are appended to any already in the list, so call Clear first to replace them.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Parse(PhotoInfo* param)
        {
            int num = 0;
            while (num < *(int*)((byte*)param + 8))
            {
                // Records are 60 bytes apart, matching the Photo layout, so num 2 reads from the
                // array pointer plus 120.
                this.photos.Add(new Photo((Photos*)(*(int*)((byte*)param + 4) + num * 60)));
                num++;
            }
            return true;
        }
    }
}
