/*
 * Defines numeric codes for choosing which kinds of device data a backup includes.
 */
namespace DeviceService
{
    public class BackupOptions
    {
        /// <summary>
        /// Every nonzero value is a power of two, so codes can be ORed into one mask and tested
        /// with AND. For example, BACKUP_CONTACTS | BACKUP_NOTES gives 0x0120. BACKUP_SELECT_ALL is
        /// 0 and adds no bit.
        /// </summary>
        public static uint
                BACKUP_SELECT_ALL	        = 0x0000,
                BACKUP_CAMERA_ROLL	            = 0x0001,
                BACKUP_APP_PHOTOS	        = 0x0002,
                BACKUP_APP_VIDEOS			= 0x0004,
                BACKUP_MESSAGES				= 0x0008,
                BACKUP_MESSAGE_ATTACHMENTS  = 0x0010,
                BACKUP_CONTACTS			    = 0x0020,
                BACKUP_VOICEMAIL			= 0x0040,
                BACKUP_CALLHISTORY			= 0x0080,
                BACKUP_NOTES				= 0x0100,
                BACKUP_CALENDAR_REMINDER    = 0x0200,
                BACKUP_SAFARI_BOOKMARK	    = 0x0400,
                BACKUP_APP_DOCUMENT	        = 0x0800,
                BACKUP_VOICEMEMOS           = 0x1000,
                BACKUP_WHATSAPP             = 0x2000,
                BACKUP_TANGO                = 0x4000,
                BACKUP_VIBER                = 0x8000,
                BACKUP_KIK                  = 0x10000,
                BACKUP_KIK_ATC              = 0x10000,
                BACKUP_MESSAGERS            = 0x02000;
    }          
}
