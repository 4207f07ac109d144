/*
 * Reads photo metadata and thumbnail bytes from a native record through a pointer, with defaults
 * while no record is attached. It also holds an album pointer and a file size, which are only
 * stored and returned here.
 */
using System;

namespace DeviceService
{
    public class PhotoInfoWrapper
    {
        private unsafe Photos* m_PhotoInfo;
        private unsafe PhotoAlbum* m_PhotoAlbum;

        public unsafe IPhotoAlbumType  PhotoAlbumType
        {
            // With no record attached, the album type falls back to SYSTEM_PA_TYPE, the date and
            // image size fall back to a boxed 0, and ID falls back to -1.
            get { return (m_PhotoInfo != null) ? m_PhotoInfo->PhotoAlbumType : IPhotoAlbumType.SYSTEM_PA_TYPE; }
        }

        public unsafe ValueType DateCreated
        {
            get { return (m_PhotoInfo != null) ? m_PhotoInfo->timestamp : 0; }
        }

        public unsafe ValueType ImageSize
        {
            get { return (m_PhotoInfo != null) ? m_PhotoInfo->size : 0; }
        }

        /// <summary>
        /// Set by callers, not read from the native record.
        /// </summary>
        private ValueType fileSize;
        public ValueType FileSize
        {
            set { fileSize = value; }
            get { return fileSize; }
        }

        public unsafe int ID
        {
            get { return (m_PhotoInfo != null) ? m_PhotoInfo->photosnodeid : -1; }
        }

        private byte[] thumbnailData;

        public unsafe byte[] ThumbnailData
        {
            get
            {
                if (m_PhotoInfo == null)
                    return null;
                // A zero length returns null rather than an empty array.
                int ls_ByteLength= m_PhotoInfo->thumbdatalen;
                if (ls_ByteLength == 0)
                    return null;
                // Each read allocates a fresh array, copies thumbdatalen bytes into it and keeps
                // it in thumbnailData, replacing the previous copy.
                thumbnailData = new byte[ls_ByteLength];
                System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)m_PhotoInfo->thumbnaildata, thumbnailData, 0, m_PhotoInfo->thumbdatalen);

                return (m_PhotoInfo != null) ? thumbnailData : null;
            }
        }

        public unsafe Photos* PhotoInfo
        {
            // Null is ignored here and in the album setter below, so the pointers can be replaced
            // but not cleared.
            set { if (null != value) m_PhotoInfo = value; }
            get { return m_PhotoInfo; }
        }

        public unsafe PhotoAlbum* PhotoAlbumInfo
        {
            set { if (null != value) m_PhotoAlbum = value; }
            get { return m_PhotoAlbum; }
        }

        public unsafe PhotoInfoWrapper()
        {
            m_PhotoInfo = null;
            m_PhotoAlbum = null;           
            thumbnailData = null;
        }
    }
}
