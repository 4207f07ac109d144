/*
 * Carries progress counts, byte sizes and the current file name for a change event.
 */
using System;

namespace DeviceService
{
    public class ProgressChangedArgs : EventArgs
    {
        public int CurrentCount;
        public int TotalCount;
        public long CurrentSize;
        public long TotalSize;
        public string CurrentFileName;
    }    
}
