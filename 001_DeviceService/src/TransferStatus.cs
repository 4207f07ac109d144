/*
 * A two-valued status: TS_PROCESSING is 0 and TS_STOP is 1.
 */
namespace DeviceService
{
    public enum TransferStatus
    {
        TS_PROCESSING,
        TS_STOP
    }
}
