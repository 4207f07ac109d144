namespace DeviceService
{
    /// <summary>
    /// A song entry of the device's media list.
    /// </summary>
    public class Music : Media
    {
        public unsafe Music(tractInfo* param, int paramPlayListPos, int paramTrackListPos)
            : base(param, paramPlayListPos, paramTrackListPos)
        {
        }
    }
}
