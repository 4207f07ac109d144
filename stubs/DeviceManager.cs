// Device stand-in: a simulated device in memory, in place of the connected phone that the device
// library talks to. It holds deep copies of the records put on it and the files of its media, and
// builds a fresh native block of what it holds on every Get call. Each call returns 1 on success
// and 0 on failure.
using System;
using System.Collections.Generic;
using System.IO;

namespace DeviceService
{
    public unsafe class DeviceManager
    {
        private const string CalendarTitle = "Calendar";

        private readonly List<IntPtr> m_contacts = new List<IntPtr>();
        private readonly List<IntPtr> m_notes = new List<IntPtr>();
        private readonly List<IntPtr> m_bookmarks = new List<IntPtr>();
        private readonly List<IntPtr> m_events = new List<IntPtr>();
        private readonly List<IntPtr> m_photos = new List<IntPtr>();
        private readonly List<IntPtr> m_medias = new List<IntPtr>();
        private readonly List<IntPtr> m_books = new List<IntPtr>();
        private readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();

        public sbyte* GetContacts()
        {
            return CountAndArray(m_contacts, sizeof(ZpContact));
        }

        public sbyte* GetNotes()
        {
            return CountAndArray(m_notes, sizeof(ZpNote));
        }

        public sbyte* GetAllMedias()
        {
            return CountAndArray(m_medias, sizeof(tractInfo));
        }

        /// <summary>The device lists every photo whatever the flag says.</summary>
        public sbyte* GetAllPhotos(bool refresh)
        {
            PhotoInfo* info = (PhotoInfo*)NativeMemory.Alloc(sizeof(PhotoInfo));
            info->photos = (int)NativeMemory.Address(Array(m_photos, sizeof(Photos)));
            info->count = m_photos.Count;
            return (sbyte*)info;
        }

        public IBookInfo* GetAllIBooks()
        {
            IBookInfo* info = (IBookInfo*)NativeMemory.Alloc(sizeof(IBookInfo));
            info->list = (iBookInfo*)Array(m_books, sizeof(iBookInfo));
            info->count = m_books.Count;
            return info;
        }

        /// <summary>
        /// The top-level bookmarks lie side by side; each other one is linked, in the order it was
        /// added, under the bookmark whose pKey is its parentKey.
        /// </summary>
        public sbyte* GetBookmarks()
        {
            int count = m_bookmarks.Count;
            int[] parents = new int[count];
            int topCount = 0;
            for (int i = 0; i < count; i++)
            {
                parents[i] = ParentOf(i);
                if (parents[i] < 0)
                    topCount++;
            }

            Bookmarks* block = (Bookmarks*)NativeMemory.Alloc(sizeof(Bookmarks));
            block->count = topCount;
            block->bookmark = (ZpBookmark*)NativeMemory.Alloc(topCount * sizeof(ZpBookmark));
            ZpBookmark*[] records = new ZpBookmark*[count];
            ZpBookmark*[] lastChildren = new ZpBookmark*[count];
            int top = 0;
            for (int i = 0; i < count; i++)
            {
                records[i] = parents[i] < 0 ? block->bookmark + top++ : (ZpBookmark*)NativeMemory.Alloc(sizeof(ZpBookmark));
                *records[i] = *(ZpBookmark*)m_bookmarks[i];
            }
            for (int i = 0; i < count; i++)
            {
                int parent = parents[i];
                if (parent < 0)
                    continue;
                if (lastChildren[parent] == null)
                    records[parent]->firstChild = records[i];
                else
                    lastChildren[parent]->next = records[i];
                lastChildren[parent] = records[i];
            }
            return (sbyte*)block;
        }

        /// <summary>The device's events all lie in its one calendar, which the first event makes.</summary>
        public sbyte* GetCalendars()
        {
            Calendarks* block = (Calendarks*)NativeMemory.Alloc(sizeof(Calendarks));
            if (m_events.Count > 0)
            {
                ZpCalendark* calendar = (ZpCalendark*)NativeMemory.Alloc(sizeof(ZpCalendark));
                calendar->title = NativeMemory.Utf8(CalendarTitle);
                calendar->eventCount = m_events.Count;
                calendar->events = (ZpEvent*)Array(m_events, sizeof(ZpEvent));
                block->count = 1;
                block->calendars = calendar;
            }
            return (sbyte*)block;
        }

        public int AddContact(ZpContact* contact)
        {
            ZpContact* copy = (ZpContact*)NativeMemory.Copy(contact, sizeof(ZpContact));
            CopyStrings((sbyte**)copy, 3);
            copy->addresses = (ZpContactAddress*)CopyRecords(copy->addresses, copy->addressCount, sizeof(ZpContactAddress));
            copy->dates = (ZpDate*)CopyRecords(copy->dates, copy->dateCount, sizeof(ZpDate));
            copy->emails = (ZpEmail*)CopyRecords(copy->emails, copy->emailCount, sizeof(ZpEmail));
            copy->ims = (ZpIM*)CopyRecords(copy->ims, copy->imCount, sizeof(ZpIM));
            copy->phoneNumbers = (ZpPhoneNumber*)CopyRecords(copy->phoneNumbers, copy->phoneNumberCount, sizeof(ZpPhoneNumber));
            copy->relatedNames = (ZpRelatedName*)CopyRecords(copy->relatedNames, copy->relatedNameCount, sizeof(ZpRelatedName));
            copy->urls = (ZpUrl*)CopyRecords(copy->urls, copy->urlCount, sizeof(ZpUrl));
            m_contacts.Add((IntPtr)copy);
            return 1;
        }

        public int AddNote(ZpNote* note)
        {
            ZpNote* copy = (ZpNote*)NativeMemory.Copy(note, sizeof(ZpNote));
            CopyAddressedStrings((uint*)copy, 5);
            m_notes.Add((IntPtr)copy);
            return 1;
        }

        public int AddBookmark(ZpBookmark* bookmark)
        {
            ZpBookmark* copy = (ZpBookmark*)NativeMemory.Copy(bookmark, sizeof(ZpBookmark));
            CopyStrings(&copy->pKey, 4);
            copy->firstChild = null;
            copy->next = null;
            m_bookmarks.Add((IntPtr)copy);
            return 1;
        }

        public int AddCalendars(ZpEvent* calendarEvent)
        {
            ZpEvent* copy = (ZpEvent*)NativeMemory.Copy(calendarEvent, sizeof(ZpEvent));
            CopyStrings((sbyte**)copy, 5);
            m_events.Add((IntPtr)copy);
            return 1;
        }

        public int DownloadPhoto(Photos* photo, string folder)
        {
            return Download(PathOf(photo), folder);
        }

        public int UpLoadPhoto(Photos* photo, string folder)
        {
            Photos* copy = (Photos*)NativeMemory.Copy(photo, sizeof(Photos));
            copy->albumUUID = (int)NativeMemory.Address(NativeMemory.CopyString((sbyte*)photo->albumUUID));
            copy->remotePath = (int)NativeMemory.Address(NativeMemory.CopyString((sbyte*)photo->remotePath));
            copy->thumbnaildata = (int)NativeMemory.Address(NativeMemory.Copy((void*)photo->thumbnaildata, photo->thumbdatalen));
            return Upload(m_photos, (IntPtr)copy, PathOf(photo), folder);
        }

        public int DeleteLocalPhoto(Photos* photo, string folder)
        {
            return DeleteLocal(PathOf(photo), folder);
        }

        public int DownloadVideo(tractInfo* video, string folder)
        {
            return Download(PathOf(video), folder);
        }

        public int UploadVideo(tractInfo* video, string folder)
        {
            return Upload(m_medias, (IntPtr)CopyTrack(video), PathOf(video), folder);
        }

        public int DeleteLocalVideo(tractInfo* video, string folder)
        {
            return DeleteLocal(PathOf(video), folder);
        }

        public int DownloadMusic(tractInfo* music, string folder)
        {
            return Download(PathOf(music), folder);
        }

        public int UploadMusic(tractInfo* music, string folder)
        {
            return Upload(m_medias, (IntPtr)CopyTrack(music), PathOf(music), folder);
        }

        public int DeleteLocalMusic(tractInfo* music, string folder)
        {
            return DeleteLocal(PathOf(music), folder);
        }

        /// <summary>Uploads the records whose addresses fill count 4-byte slots; 1 only if all succeed.</summary>
        public int UploadMusics(tractInfo** tracks, int count, string folder)
        {
            int* slots = (int*)tracks;
            int result = 1;
            for (int i = 0; i < count; i++)
            {
                if (UploadMusic((tractInfo*)slots[i], folder) != 1)
                    result = 0;
            }
            return result;
        }

        public int DownloadiBook(iBookInfo* book, string folder)
        {
            return Download(PathOf(book), folder);
        }

        public int UploadiBook(iBookInfo* book, string folder)
        {
            return Upload(m_books, (IntPtr)NativeMemory.Copy(book, sizeof(iBookInfo)), PathOf(book), folder);
        }

        public int DeleteLocaliBook(iBookInfo* book, string folder)
        {
            return DeleteLocal(PathOf(book), folder);
        }

        /// <summary>The contacts, notes and media blocks: the count at offset 0, the array's address at 4.</summary>
        private static sbyte* CountAndArray(List<IntPtr> records, int size)
        {
            int* block = (int*)NativeMemory.Alloc(8);
            block[0] = records.Count;
            block[1] = (int)NativeMemory.Address(Array(records, size));
            return (sbyte*)block;
        }

        private static byte* Array(List<IntPtr> records, int size)
        {
            byte* array = NativeMemory.Alloc(records.Count * size);
            for (int i = 0; i < records.Count; i++)
                Buffer.MemoryCopy((void*)records[i], array + i * size, size, size);
            return array;
        }

        private static void CopyStrings(sbyte** fields, int count)
        {
            for (int i = 0; i < count; i++)
                fields[i] = NativeMemory.CopyString(fields[i]);
        }

        /// <summary>The same for strings whose addresses are kept in 32-bit fields.</summary>
        private static void CopyAddressedStrings(uint* fields, int count)
        {
            for (int i = 0; i < count; i++)
                fields[i] = NativeMemory.Address(NativeMemory.CopyString((sbyte*)fields[i]));
        }

        /// <summary>Copies an array of records that hold only string pointers.</summary>
        private static void* CopyRecords(void* records, int count, int size)
        {
            if (records == null || count <= 0)
                return null;
            byte* copy = NativeMemory.Copy(records, count * size);
            CopyStrings((sbyte**)copy, count * size / sizeof(sbyte*));
            return copy;
        }

        private static tractInfo* CopyTrack(tractInfo* track)
        {
            tractInfo* copy = (tractInfo*)NativeMemory.Copy(track, sizeof(tractInfo));
            CopyAddressedStrings((uint*)copy, 6);
            return copy;
        }

        private int ParentOf(int index)
        {
            string parentKey = NativeMemory.Text(((ZpBookmark*)m_bookmarks[index])->parentKey);
            if (string.IsNullOrEmpty(parentKey))
                return -1;
            for (int i = 0; i < m_bookmarks.Count; i++)
            {
                if (i != index && NativeMemory.Text(((ZpBookmark*)m_bookmarks[i])->pKey) == parentKey)
                    return i;
            }
            return -1;
        }

        private static string PathOf(Photos* photo)
        {
            return NativeMemory.Text((sbyte*)photo->remotePath);
        }

        private static string PathOf(tractInfo* track)
        {
            return NativeMemory.Text((sbyte*)track->path);
        }

        private static string PathOf(iBookInfo* book)
        {
            return NativeMemory.Text(book->path);
        }

        private static string LocalPath(string path, string folder)
        {
            return Path.Combine(folder, Path.GetFileName(path));
        }

        /// <summary>Writes the device's file at path into folder; fails when the device has none.</summary>
        private int Download(string path, string folder)
        {
            byte[] bytes;
            if (path == null || !m_files.TryGetValue(path, out bytes))
                return 0;
            try
            {
                File.WriteAllBytes(LocalPath(path, folder), bytes);
                return 1;
            }
            catch (IOException)
            {
                return 0;
            }
        }

        /// <summary>Keeps the record and the file from folder on the device; fails when the file is not there.</summary>
        private int Upload(List<IntPtr> records, IntPtr record, string path, string folder)
        {
            string local = path == null ? null : LocalPath(path, folder);
            if (local == null || !File.Exists(local))
                return 0;
            m_files[path] = File.ReadAllBytes(local);
            records.Add(record);
            return 1;
        }

        private static int DeleteLocal(string path, string folder)
        {
            string local = path == null ? null : LocalPath(path, folder);
            if (local == null || !File.Exists(local))
                return 0;
            File.Delete(local);
            return 1;
        }
    }
}
