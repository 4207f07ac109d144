// The host's part: copies every data type from one simulated device (the stand-in in stubs/) to
// another through DeviceTransfer, printing its progress and its questions. Given two paths,
// in.heic out.jpg, it also converts the first to the second.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using BookmarksDataSimulate;
using CalendarsDataSimulate;
using ContactsDataSimulate;
using DeviceService;
using HEIC2JPGWrapper;
using IBooksDataSimulate;
using MusicsDataSimulate;
using NotesDataSimulate;
using PhotosDataSimulate;
using VideosDataSimulate;

unsafe class Program
{
    static int Main(string[] args)
    {
        // dataFolder goes to the transfer through SetDataFilePath. sourceFolder holds the local
        // files that the upload calls read.
        string dataFolder = NewFolder();
        string sourceFolder = NewFolder();
        DeviceManager source = new DeviceManager();
        DeviceManager target = new DeviceManager();

        // Both devices get the same base items, so every data type has content on both sides. The
        // source-only items are added after this loop.
        foreach (DeviceManager device in new[] { source, target })
        {
            device.AddContact(ContactSimulator.Contact("Ann", "", "Lee", "555-0100"));
            device.AddNote(NoteSimulator.Note("Shopping", "milk, bread", "2026-01-02", "2026-01-03"));
            device.AddBookmark(BookmarkSimulator.Bookmark("1", "News", "https://news.example", null));
            device.AddCalendars(EventSimulator.Event("2026-02-01 09:00", "2026-02-01 10:00", "Dentist", "Main St", ""));
            // Each media file is written before its upload call, under the folder that call is
            // given. Put keeps only the file name, so "/DCIM/IMG_0001.png" lands at
            // sourceFolder/IMG_0001.png.
            Put(sourceFolder, "/DCIM/IMG_0001.png", Image(Color.Red));
            device.UpLoadPhoto(PhotoSimulator.Photo(1, "/DCIM/IMG_0001.png", Image(Color.Red), 1000), sourceFolder);
            Put(sourceFolder, "/Videos/trip.mp4", new byte[] { 1, 2, 3 });
            device.UploadVideo(VideoSimulator.Video("Trip", "/Videos/trip.mp4", 3), sourceFolder);
            Put(sourceFolder, "/Music/song1.mp3", new byte[] { 4, 5 });
            device.UploadMusic(MusicSimulator.Music("Band", "Album", "Song One", "/Music/song1.mp3", 2), sourceFolder);
            Put(sourceFolder, "/Books/novel.epub", new byte[] { 6 });
            device.UploadiBook(IBookSimulator.Book("Novel", "Writer", "/Books/novel.epub", 1), sourceFolder);
        }
        // These items exist only on the source. Bob carries two phone numbers, so his phone list
        // differs in count from Ann's.
        source.AddContact(ContactSimulator.Contact("Bob", "J", "Stone", "555-0101", "555-0102"));
        source.AddNote(NoteSimulator.Note("Ideas", "a garden", "2026-03-04", "2026-03-04"));
        // A null url makes "Work" a folder. "Wiki" names "2" as its parentKey, which places it
        // inside that folder.
        source.AddBookmark(BookmarkSimulator.Bookmark("2", "Work", null, null));
        source.AddBookmark(BookmarkSimulator.Bookmark("3", "Wiki", "https://wiki.example", "2"));
        source.AddCalendars(EventSimulator.Event("2026-02-03 12:00", "2026-02-03 13:00", "Lunch", "Cafe", "with Ann"));
        Put(sourceFolder, "/DCIM/IMG_0002.png", Image(Color.Blue));
        source.UpLoadPhoto(PhotoSimulator.Photo(2, "/DCIM/IMG_0002.png", Image(Color.Blue), 2000), sourceFolder);
        Put(sourceFolder, "/Videos/party.mp4", new byte[] { 7, 8, 9, 10 });
        source.UploadVideo(VideoSimulator.Video("Party", "/Videos/party.mp4", 4), sourceFolder);
        Put(sourceFolder, "/Music/song2.mp3", new byte[] { 11, 12, 13 });
        source.UploadMusic(MusicSimulator.Music("Band", "Album", "Song Two", "/Music/song2.mp3", 3), sourceFolder);
        Put(sourceFolder, "/Books/poems.epub", new byte[] { 14, 15 });
        source.UploadiBook(IBookSimulator.Book("Poems", "Poet", "/Books/poems.epub", 2), sourceFolder);

        DeviceTransfer transfer = new DeviceTransfer(source, target);
        transfer.SetDataFilePath(dataFolder);
        transfer.TransferContactsChangedEvent += Progress("contacts");
        transfer.TransferNotesChangedEvent += Progress("notes");
        transfer.TransferSafariBookMarkChangedEvent += Progress("bookmarks");
        transfer.TransferScheduleChangedEvent += Progress("calendars");
        transfer.TransferPhotoChangedEvent += Progress("photos");
        transfer.TransferVideoChangedEvent += Progress("videos");
        transfer.TransferMusicChangedEvent += Progress("music");
        transfer.TransferiBookChangedEvent += Progress("books");
        // Every question gets TST_CONFLICT_SKIP (1). The handler sets it on arg and then prints
        // the answer back, cast to the enum.
        transfer.AskForTransferStrategyEvent += (sender, arg) =>
        {
            arg.Strategy = (int)TransferStrategy.TST_CONFLICT_SKIP;
            Console.WriteLine("  asked: {0} '{1}' is on both devices; answered: {2}", arg.Datatype, arg.DataName, (TransferStrategy)arg.Strategy);
        };

        // Each Prepare call runs right before its matching Transfer call. Transfer results are
        // cast to int because they can be -2 or -3, which ErrorCode does not name.
        Console.WriteLine("PrepareContactsData: " + transfer.PrepareContactsData());
        Console.WriteLine("TransferContacts: " + (int)transfer.TransferContacts());
        Console.WriteLine("PrepareNotesData: " + transfer.PrepareNotesData());
        Console.WriteLine("TransferNotes: " + (int)transfer.TransferNotes());
        Console.WriteLine("PrepareBookmarksData: " + transfer.PrepareBookmarksData());
        Console.WriteLine("TransferBookmarks: " + (int)transfer.TransferBookmarks());
        Console.WriteLine("PrepareCalendarsData: " + transfer.PrepareCalendarsData());
        Console.WriteLine("TransferCalendars: " + (int)transfer.TransferCalendars());
        Console.WriteLine("PreparePhotosData: " + transfer.PreparePhotosData());
        Console.WriteLine("TransferPhotos: " + (int)transfer.TransferPhotos());
        Console.WriteLine("PrepareVideosData: " + transfer.PrepareVideosData());
        Console.WriteLine("TransferVideos: " + (int)transfer.TransferVideos());
        Console.WriteLine("PrepareMusicsData: " + transfer.PrepareMusicsData());
        Console.WriteLine("TransferMusics: " + (int)transfer.TransferMusics());
        Console.WriteLine("PrepareiBooksData: " + transfer.PrepareiBooksData());
        Console.WriteLine("TransferiBooks: " + (int)transfer.TransferiBooks());

        ContactsData contacts = new ContactsData();
        // Reading from target, not source, shows what the transfer left there. ContactsData.Parse
        // takes the block's address as an Int32.
        contacts.Parse((int)target.GetContacts());
        NotesData notes = new NotesData();
        notes.Parse((Notes*)target.GetNotes());
        BookmarksData bookmarks = new BookmarksData();
        bookmarks.Parse((Bookmarks*)target.GetBookmarks());
        CalendarsData calendars = new CalendarsData();
        calendars.Parse((Calendarks*)target.GetCalendars());
        PhotosData photos = new PhotosData();
        photos.Parse((PhotoInfo*)target.GetAllPhotos(false));
        VideosData videos = new VideosData();
        // Videos and music come from the same media list. GetAllMedias is called once for each
        // parser.
        videos.Parse((int)target.GetAllMedias());
        MusicsData musics = new MusicsData();
        musics.Parse((int)target.GetAllMedias());
        // The book block is typed, so its list and count are passed to BooksData.Parse separately.
        IBookInfo* books = target.GetAllIBooks();
        BooksData booksData = new BooksData();
        booksData.Parse(books->list, books->count);

        Console.WriteLine("The target now holds:");
        Console.WriteLine("  contacts: " + string.Join(", ", contacts.contacts.Select(c => c.firstName + " " + c.lastName)));
        Console.WriteLine("  notes: " + string.Join(", ", notes.notes.Select(n => n.subject)));
        Console.WriteLine("  bookmarks: " + string.Join(", ", bookmarks.bookmarks.Select(b => b.name + (b.isFolder ? "/" : ""))));
        Console.WriteLine("  events: " + string.Join(", ", calendars.events.Select(e => e.summary)));
        // A photo whose image survives intact prints as 4x3, the size Image draws.
        Console.WriteLine("  photos: " + string.Join(", ", photos.photos.Select(p => p.remotePath + " " + p.picData.Width + "x" + p.picData.Height)));
        Console.WriteLine("  videos: " + string.Join(", ", videos.videos.Select(v => v.title)));
        Console.WriteLine("  music: " + string.Join(", ", musics.musics.Select(m => m.title)));
        Console.WriteLine("  books: " + string.Join(", ", booksData.books.Select(b => b.bookName)));

        // Conversion runs only with exactly two arguments. The tool is disposed when the using
        // block ends. If no output file exists, FileInfo.Length throws FileNotFoundException.
        if (args.Length == 2)
        {
            using (H2JTool tool = new H2JTool())
            {
                tool.Convert(args[0], args[1]);
            }
            Console.WriteLine("Converted {0} to {1}: {2} bytes", args[0], args[1], new FileInfo(args[1]).Length);
        }
        // The exit code is 0 whatever the Prepare and Transfer calls returned.
        return 0;
    }

    static DeviceTransfer.TransferProgressChangedEventHander Progress(string dataType)
    {
        // Each call builds a new handler that captures its own label. {1:0.00} prints a progress
        // of 0.5 as 0.50.
        return (sender, arg) => Console.WriteLine("  [{0}] {1:0.00} {2}", dataType, arg.Progress, arg.Message);
    }

    static string NewFolder()
    {
        // GetRandomFileName gives each folder a fresh name, so the two folders and separate runs
        // do not collide.
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        return folder;
    }

    static void Put(string folder, string devicePath, byte[] bytes)
    {
        // Only the file name is kept, so two device paths ending in the same name would write to
        // the same local file.
        File.WriteAllBytes(Path.Combine(folder, Path.GetFileName(devicePath)), bytes);
    }

    static byte[] Image(Color color)
    {
        // The bitmap is 4 pixels wide and 3 high. Only pixel (0,0) gets the colour, which makes
        // the red and blue images differ in their PNG bytes.
        using (Bitmap bitmap = new Bitmap(4, 3))
        using (MemoryStream stream = new MemoryStream())
        {
            bitmap.SetPixel(0, 0, color);
            bitmap.Save(stream, ImageFormat.Png);
            // ToArray copies the bytes out before the using blocks dispose the stream and bitmap.
            return stream.ToArray();
        }
    }
}
