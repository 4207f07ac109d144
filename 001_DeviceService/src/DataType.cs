namespace DeviceService
{
    /// <summary>
    /// The data types whose progress DeviceTransfer reports.
    /// </summary>
    public enum DataType
    {
        DT_CONTACTS,
        DT_COMMUNICATION_NOTES,
        DT_PERSONALDATA_VOICEMEMOS,
        DT_PERSONALDATA_SCHEDULE,
        DT_PERSONALDATA_SAFARI_BOOKMARKS,
        DT_MEDIADATA_PHOTOS,
        DT_MEDIADATA_VIDEOS,
        DT_MEDIADATA_MUSICS,
        DT_MEDIADATA_IBOOKS
    }
}
