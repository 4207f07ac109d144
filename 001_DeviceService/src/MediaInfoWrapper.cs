/*
 * Reads track fields from a native record through a pointer, and adds selection and list-position
 * state kept only in managed memory.
 */
namespace DeviceService
{
    public class MediaInfoWrapper
    {
        private unsafe tractInfo* m_pTractInfoInfo;//媒体信息句柄
        public unsafe int MediaType
        {
            // With no record attached, MediaType, Timelen and ID return -1, while Size returns 0.
            get { return (m_pTractInfoInfo != null)? m_pTractInfoInfo->mediatype : -1; }
        }
        public unsafe long Size
        {
            get { return (m_pTractInfoInfo != null) ? m_pTractInfoInfo->size : 0; }
        }
        public unsafe int Timelen
        {
            get { return (m_pTractInfoInfo != null) ? m_pTractInfoInfo->timelen : -1; }
        }
        public unsafe long ID
        {
            get { return (m_pTractInfoInfo != null) ? m_pTractInfoInfo->syncID : -1; }
        }
        
        /// <summary>
        /// This flag and the two positions below are set by callers and never read from the native
        /// record.
        /// </summary>
        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }

        private int playListPos;
        public int PlayListPos
        {
            get { return playListPos; }
            set { playListPos = value; }
        }

        private int tractListPos;
        public int TractListPos
        {
            get { return tractListPos; }
            set { tractListPos = value; }
        }

        public unsafe tractInfo* TractInfo
        {
            // Null is ignored, so an attached record can be replaced but not detached.
            set { if (null != value) m_pTractInfoInfo = value; }
        }

        public unsafe MediaInfoWrapper()
        {
            m_pTractInfoInfo = null;
            isSelected = false;
        }
    }
}
