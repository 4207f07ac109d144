// Device stand-in: builders of the device library's native records from plain values, so that a
// caller can put content on a simulated device (Add* for the records, Upload* for media with their
// files). A null string leaves its field absent.
using DeviceService;

namespace ContactsDataSimulate
{
    public static unsafe class ContactSimulator
    {
        public static ZpContact* Contact(string firstName, string middleName, string lastName, params string[] phoneNumbers)
        {
            ZpContact* contact = (ZpContact*)NativeMemory.Alloc(sizeof(ZpContact));
            contact->firstName = NativeMemory.Utf8(firstName);
            contact->middleName = NativeMemory.Utf8(middleName);
            contact->lastName = NativeMemory.Utf8(lastName);
            contact->phoneNumberCount = phoneNumbers.Length;
            contact->phoneNumbers = (ZpPhoneNumber*)NativeMemory.Alloc(phoneNumbers.Length * sizeof(ZpPhoneNumber));
            for (int i = 0; i < phoneNumbers.Length; i++)
                contact->phoneNumbers[i].phoneNumber = NativeMemory.Utf8(phoneNumbers[i]);
            return contact;
        }
    }
}

namespace NotesDataSimulate
{
    public static unsafe class NoteSimulator
    {
        public static ZpNote* Note(string subject, string content, string createTime, string modifyTime)
        {
            ZpNote* note = (ZpNote*)NativeMemory.Alloc(sizeof(ZpNote));
            note->subject = NativeMemory.Address(NativeMemory.Utf8(subject));
            note->content = NativeMemory.Address(NativeMemory.Utf8(content));
            note->createTime = NativeMemory.Address(NativeMemory.Utf8(createTime));
            note->modifyTime = NativeMemory.Address(NativeMemory.Utf8(modifyTime));
            return note;
        }
    }
}

namespace BookmarksDataSimulate
{
    public static unsafe class BookmarkSimulator
    {
        /// <summary>A bookmark, or a folder when url is null; parentKey names the folder's pKey.</summary>
        public static ZpBookmark* Bookmark(string pKey, string name, string url, string parentKey)
        {
            ZpBookmark* bookmark = (ZpBookmark*)NativeMemory.Alloc(sizeof(ZpBookmark));
            bookmark->isFolder = (byte)(url == null ? 1 : 0);
            bookmark->pKey = NativeMemory.Utf8(pKey);
            bookmark->name = NativeMemory.Utf8(name);
            bookmark->url = NativeMemory.Utf8(url);
            bookmark->parentKey = NativeMemory.Utf8(parentKey);
            return bookmark;
        }
    }
}

namespace CalendarsDataSimulate
{
    public static unsafe class EventSimulator
    {
        public static ZpEvent* Event(string startDate, string endDate, string summary, string location, string description)
        {
            ZpEvent* calendarEvent = (ZpEvent*)NativeMemory.Alloc(sizeof(ZpEvent));
            calendarEvent->startDate = NativeMemory.Utf8(startDate);
            calendarEvent->endDate = NativeMemory.Utf8(endDate);
            calendarEvent->summary = NativeMemory.Utf8(summary);
            calendarEvent->location = NativeMemory.Utf8(location);
            calendarEvent->description = NativeMemory.Utf8(description);
            return calendarEvent;
        }
    }
}

namespace PhotosDataSimulate
{
    public static unsafe class PhotoSimulator
    {
        /// <summary>A photo whose image bytes (PNG or JPEG) are also its thumbnail data.</summary>
        public static Photos* Photo(int id, string remotePath, byte[] image, long timestamp)
        {
            Photos* photo = (Photos*)NativeMemory.Alloc(sizeof(Photos));
            byte* data = NativeMemory.Alloc(image.Length);
            System.Runtime.InteropServices.Marshal.Copy(image, 0, (System.IntPtr)data, image.Length);
            photo->photosnodeid = id;
            photo->remotePath = (int)NativeMemory.Address(NativeMemory.Utf8(remotePath));
            photo->timestamp = timestamp;
            photo->size = image.Length;
            photo->thumbdatalen = image.Length;
            photo->thumbnaildata = (int)NativeMemory.Address(data);
            return photo;
        }
    }
}

namespace VideosDataSimulate
{
    public static unsafe class VideoSimulator
    {
        public static tractInfo* Video(string title, string path, long size)
        {
            return Track(2, null, null, title, path, size);
        }

        internal static tractInfo* Track(int mediatype, string artist, string album, string title, string path, long size)
        {
            tractInfo* track = (tractInfo*)NativeMemory.Alloc(sizeof(tractInfo));
            track->artistname = NativeMemory.Address(NativeMemory.Utf8(artist));
            track->albumname = NativeMemory.Address(NativeMemory.Utf8(album));
            track->tractname = NativeMemory.Address(NativeMemory.Utf8(title));
            track->path = NativeMemory.Address(NativeMemory.Utf8(path));
            track->mediatype = mediatype;
            track->size = size;
            return track;
        }
    }
}

namespace MusicsDataSimulate
{
    public static unsafe class MusicSimulator
    {
        public static tractInfo* Music(string artist, string album, string title, string path, long size)
        {
            return VideosDataSimulate.VideoSimulator.Track(1, artist, album, title, path, size);
        }
    }
}

namespace IBooksDataSimulate
{
    public static unsafe class IBookSimulator
    {
        public static iBookInfo* Book(string name, string author, string path, long size)
        {
            iBookInfo* book = (iBookInfo*)NativeMemory.Alloc(sizeof(iBookInfo));
            NativeMemory.CopyTo(name, book->name, 200);
            NativeMemory.CopyTo(name, book->deviceName, 200);
            NativeMemory.CopyTo(author, book->author, 200);
            NativeMemory.CopyTo(path, book->path, 200);
            book->size = size;
            return book;
        }
    }
}
