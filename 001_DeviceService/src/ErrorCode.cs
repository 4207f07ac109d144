namespace DeviceService
{
    /// <summary>
    /// The Prepare methods return 1 or -1; the Transfer methods also return -2 and -3 as plain
    /// values.
    /// </summary>
    public enum ErrorCode
    {
        FAIL = -1,
        SUCCESS = 1
    }
}
