/*
 * Exposes the sizes and icon bytes of an app record held in native memory through a raw pointer,
 * returning defaults until AppInfo is set.
 */
using System;
using System.Drawing;

namespace DeviceService
{
    public class AppInfoWrapper
    {
        private unsafe AppListInfo_t* m_AppInfo;

        /// <summary>
        /// Yields the record's AppSize, or 0 when no record is attached; the value comes back
        /// boxed, so callers must cast it.
        /// </summary>
        public unsafe ValueType  AppSize
        {
            get { return (m_AppInfo != null) ? m_AppInfo->AppSize : 0; }
        }

        public unsafe ValueType DocumentSize
        {
            get { return (m_AppInfo != null) ? m_AppInfo->DocumentSize : 0; }
        }

        public unsafe byte[] Icon
        {
            get
            {
                if (m_AppInfo == null)
                    return null;

                // Each read allocates a new array and copies IconLen bytes out of native memory.
                byte[] ls_tempByte = new byte[m_AppInfo->IconLen];

                System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)m_AppInfo->Icon, ls_tempByte, 0, m_AppInfo->IconLen);
              
                return (m_AppInfo != null) ? ls_tempByte : null; 
            }
        }

        public unsafe AppListInfo_t* AppInfo
        {
            // Null is ignored, so once a record is attached the pointer cannot be cleared.
            set { if (null != value) m_AppInfo = value; }
        }

        public unsafe AppInfoWrapper()
        {
            m_AppInfo = null;
        }

    }
}
