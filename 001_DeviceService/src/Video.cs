namespace DeviceService
{
    /// <summary>
    /// A video entry of the device's media list.
    /// </summary>
    public class Video : Media
    {
        public unsafe Video(tractInfo* param, int paramPlayListPos, int paramTrackListPos)
            : base(param, paramPlayListPos, paramTrackListPos)
        {
        }
    }
}
