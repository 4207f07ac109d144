namespace DeviceService
{
    /// <summary>
    /// Read from the int AskForTransferStrategyArgs.Strategy, whose default 1 skips the conflict.
    /// </summary>
    public enum TransferStrategy
    {
        TST_NORMAL = 0,
        TST_CONFLICT_SKIP = 1,
        TST_SKIP_ALL = 2,
        TST_ASK_EVERYTIME = 3
    }
}
