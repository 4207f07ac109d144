/*
 * Event data reporting transfer progress as item counts, byte sizes, a Progress value and a
 * message, all starting at zero or empty.
 */
using System;

namespace DeviceService
{
    public class TransferProgressChangedArgs : EventArgs
    {
        public int CurrentCount;

        public int TotalCount;

        public long CurrentSize;

        public long TotalSize;

        public double Progress;

        public string Message;

        public TransferProgressChangedArgs()
        {
            this.CurrentCount = 0;
            this.TotalCount = 0;
            this.CurrentSize = 0L;
            this.TotalSize = 0L;
            this.Progress = 0.0;
            this.Message = "";
        }
    }
}
