// Device stand-in: the native record types of the device library, laid out at the byte offsets
// that DeviceService reads. Fields that hold an address in 32 bits (uint or int) need memory below
// 2 GB, which NativeMemory hands out.
using System.Runtime.InteropServices;

namespace DeviceService
{
    public enum IPhotoAlbumType
    {
        SYSTEM_PA_TYPE
    }

    public enum AlbumType
    {
    }

    public enum PhotoType
    {
    }

    public enum PhotoExtName
    {
    }

    public struct PhotoAlbum
    {
    }

    /// <summary>Five 32-bit addresses of UTF-8 strings, 0 when absent; 24 bytes in all.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct ZpNote
    {
        public uint subject;
        public uint content;
        public uint createTime;
        public uint modifyTime;
        public uint type;
    }

    public struct Notes
    {
        public int count;
        public int notes;
    }

    [StructLayout(LayoutKind.Explicit, Size = 60)]
    public struct Photos
    {
        [FieldOffset(0)] public IPhotoAlbumType PhotoAlbumType;
        [FieldOffset(4)] public PhotoType type;
        [FieldOffset(8)] public PhotoExtName extName;
        [FieldOffset(12)] public int albumUUID;
        [FieldOffset(16)] public int photosnodeid;
        [FieldOffset(24)] public long timestamp;
        [FieldOffset(32)] public long size;
        [FieldOffset(40)] public int thumbdatalen;
        [FieldOffset(44)] public double duration;
        [FieldOffset(52)] public int remotePath;
        [FieldOffset(56)] public int thumbnaildata;
    }

    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public struct PhotoInfo
    {
        [FieldOffset(4)] public int photos;
        [FieldOffset(8)] public int count;
    }

    /// <summary>One entry of the media list; mediatype 1 is a song, 2 a video.</summary>
    public struct tractInfo
    {
        public uint artistname;
        public uint albumname;
        public uint tractname;
        public uint path;
        public uint format;
        public uint extend;
        public int mediatype;
        public long size;
        public int timelen;
        public long syncID;
    }

    /// <summary>821 bytes, packed, read by Book.Parse at fixed offsets.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct iBookInfo
    {
        public fixed sbyte name[200];
        public int type;
        public long size;
        public fixed sbyte deviceName[200];
        public fixed sbyte author[200];
        public byte exist;
        public fixed sbyte path[200];
        public long timestamp;
    }

    public unsafe struct IBookInfo
    {
        public iBookInfo* list;
        public int count;
    }

    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct ZpBookmark
    {
        [FieldOffset(0)] public byte isFolder;
        [FieldOffset(17)] public int position;
        [FieldOffset(24)] public sbyte* pKey;
        [FieldOffset(32)] public sbyte* name;
        [FieldOffset(40)] public sbyte* url;
        [FieldOffset(48)] public sbyte* parentKey;
        [FieldOffset(56)] public ZpBookmark* firstChild;
        [FieldOffset(64)] public ZpBookmark* next;
    }

    /// <summary>The top-level bookmarks, count of them side by side; children hang off firstChild.</summary>
    public unsafe struct Bookmarks
    {
        public int count;
        public ZpBookmark* bookmark;
    }

    [StructLayout(LayoutKind.Explicit, Size = 12)]
    public unsafe struct Calendarks
    {
        [FieldOffset(0)] public int count;
        [FieldOffset(4)] public ZpCalendark* calendars;
    }

    public unsafe struct ZpCalendark
    {
        public sbyte* title;
        public int readOnly;
        public int eventCount;
        public ZpEvent* events;
    }

    public unsafe struct ZpEvent
    {
        public sbyte* startDate;
        public sbyte* endDate;
        public sbyte* summary;
        public sbyte* location;
        public sbyte* description;
    }

    public unsafe struct ZpContactAddress
    {
        public sbyte* label;
        public sbyte* type;
        public sbyte* street;
        public sbyte* postalCode;
        public sbyte* city;
        public sbyte* state;
        public sbyte* country;
        public sbyte* countryCode;
    }

    public unsafe struct ZpDate
    {
        public sbyte* label;
        public sbyte* type;
        public sbyte* date;
    }

    public unsafe struct ZpEmail
    {
        public sbyte* label;
        public sbyte* type;
        public sbyte* email;
    }

    public unsafe struct ZpIM
    {
        public sbyte* label;
        public sbyte* type;
        public sbyte* service;
        public sbyte* user;
    }

    public unsafe struct ZpPhoneNumber
    {
        public sbyte* label;
        public sbyte* type;
        public sbyte* phoneNumber;
    }

    public unsafe struct ZpRelatedName
    {
        public sbyte* label;
        public sbyte* type;
        public sbyte* name;
    }

    public unsafe struct ZpUrl
    {
        public sbyte* label;
        public sbyte* type;
        public sbyte* url;
    }

    /// <summary>
    /// A contact: its names, then an array and its length for each part. The contacts block, like
    /// the notes and media blocks, is the count at offset 0 and the array's address at offset 4.
    /// </summary>
    public unsafe struct ZpContact
    {
        public sbyte* firstName;
        public sbyte* middleName;
        public sbyte* lastName;
        public int addressCount;
        public ZpContactAddress* addresses;
        public int dateCount;
        public ZpDate* dates;
        public int emailCount;
        public ZpEmail* emails;
        public int imCount;
        public ZpIM* ims;
        public int phoneNumberCount;
        public ZpPhoneNumber* phoneNumbers;
        public int relatedNameCount;
        public ZpRelatedName* relatedNames;
        public int urlCount;
        public ZpUrl* urls;
    }

    public unsafe struct AppListInfo_t
    {
        public long AppSize;
        public long DocumentSize;
        public int IconLen;
        public byte* Icon;
    }
}
