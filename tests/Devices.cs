/*
 * Gives each test a fresh pair of simulated devices joined by a DeviceTransfer, plus helpers that
 * make temp folders, build PNG bytes and read back what a device holds. Each reader asks a
 * DeviceManager for its native record block and hands it to the matching data class's Parse, so
 * assertions work on parsed lists rather than on pointers.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using DeviceService;

namespace DeviceService.Tests
{
    /// <summary>A DeviceTransfer from a simulated source to a simulated target, with its data folder.</summary>
    public abstract class TwoDevices
    {
        /// <summary>
        /// Field initializers run before the constructor body, so both devices and the folder exist
        /// when transfer is built; xUnit makes a new instance per test, so no test sees another's
        /// devices.
        /// </summary>
        protected readonly DeviceManager source = new DeviceManager();
        protected readonly DeviceManager target = new DeviceManager();
        protected readonly string dataFolder = Devices.NewFolder();
        protected readonly DeviceTransfer transfer;

        protected TwoDevices()
        {
            transfer = new DeviceTransfer(source, target);
            transfer.SetDataFilePath(dataFolder);
        }
    }

    /// <summary>Test helpers: folders, image bytes, and what a simulated device holds.</summary>
    internal static unsafe class Devices
    {
        public static string NewFolder()
        {
            // GetRandomFileName gives a random name, so each call gets a folder of its own under
            // the temp path.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>A new folder holding the file of devicePath, ready for a device's Upload call.</summary>
        public static string FolderWith(string devicePath, byte[] bytes)
        {
            string folder = NewFolder();
            // Only the last segment of devicePath names the file: "/P/1.png" becomes 1.png inside
            // the new folder.
            File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(devicePath)), bytes);
            return folder;
        }

        public static byte[] Png(Color color, int width = 4, int height = 3)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream())
            {
                // Pixels vary with position so the image is not one flat colour; & binds before ^,
                // and an XOR of two bytes stays within 0 to 255. For Color.Red at x 1, y 2: red is
                // 255 ^ 59 = 196 and green is 0 ^ 2 = 2.
                for (int x = 0; x < width; x++)
                    for (int y = 0; y < height; y++)
                        bitmap.SetPixel(x, y, Color.FromArgb(color.R ^ (x * 37 + y * 11) & 0xff, color.G ^ (x * y) & 0xff, color.B));
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        public static ContactsData Contacts(DeviceManager device)
        {
            ContactsData data = new ContactsData();
            // The block's address goes to Parse as a 32-bit int, the form in which the native
            // records keep addresses.
            data.Parse((int)device.GetContacts());
            return data;
        }

        public static NotesData Notes(DeviceManager device)
        {
            NotesData data = new NotesData();
            data.Parse((Notes*)device.GetNotes());
            return data;
        }

        public static BookmarksData Bookmarks(DeviceManager device)
        {
            BookmarksData data = new BookmarksData();
            data.Parse((Bookmarks*)device.GetBookmarks());
            return data;
        }

        public static CalendarsData Calendars(DeviceManager device)
        {
            CalendarsData data = new CalendarsData();
            data.Parse((Calendarks*)device.GetCalendars());
            return data;
        }

        public static PhotosData Photos(DeviceManager device)
        {
            PhotosData data = new PhotosData();
            data.Parse((PhotoInfo*)device.GetAllPhotos(false));
            return data;
        }

        public static VideosData Videos(DeviceManager device)
        {
            VideosData data = new VideosData();
            // Videos and Musics read the same media list, whose entries carry mediatype 1 for a
            // song and 2 for a video.
            data.Parse((int)device.GetAllMedias());
            return data;
        }

        public static MusicsData Musics(DeviceManager device)
        {
            MusicsData data = new MusicsData();
            data.Parse((int)device.GetAllMedias());
            return data;
        }

        public static BooksData Books(DeviceManager device)
        {
            IBookInfo* info = device.GetAllIBooks();
            BooksData data = new BooksData();
            data.Parse(info->list, info->count);
            return data;
        }
    }
}
