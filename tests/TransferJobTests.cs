/*
 * Each test fills the inherited source and target simulated devices, runs the matching Prepare
 * step and then the Transfer step on the shared DeviceTransfer, and reads the target back through
 * the Devices helpers. The Prepare step must come first, since the transfer works on what it
 * gathered. The media tests also check that the inherited data folder ends up empty, so files
 * staged there during a copy are removed afterwards. The video and music tests go on to a batch
 * path. There the source downloads its files into the data folder, the upload call sends them to a
 * third, empty device, and the delete call clears them again.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BookmarksDataSimulate;
using CalendarsDataSimulate;
using ContactsDataSimulate;
using IBooksDataSimulate;
using MusicsDataSimulate;
using NotesDataSimulate;
using PhotosDataSimulate;
using VideosDataSimulate;
using Xunit;

namespace DeviceService.Tests
{
    /// <summary>
    /// One test a job: DeviceTransfer copies between two simulated devices, the target holding one
    /// item that the source holds too. With no handler the conflict question keeps its default,
    /// which skips that item.
    /// </summary>
    public unsafe class TransferJobTests : TwoDevices
    {
        [Fact]
        public void Contacts_missing_on_the_target_are_copied()
        {
            // Ann is put on both devices and Bob only on the source, so Bob is the one contact the
            // transfer should add.
            source.AddContact(ContactSimulator.Contact("Ann", "", "Lee", "555-0100"));
            source.AddContact(ContactSimulator.Contact("Bob", "J", "Stone", "555-0101", "555-0102"));
            target.AddContact(ContactSimulator.Contact("Ann", "", "Lee", "555-0100"));

            Assert.Equal(ErrorCode.SUCCESS, transfer.PrepareContactsData());
            // With the shared contact skipped, the transfer is expected to report -2 rather than
            // SUCCESS.
            Assert.Equal(-2, (int)transfer.TransferContacts());

            ContactsData held = Devices.Contacts(target);
            // The result holds one Ann, not two, with Bob after her, so the skipped duplicate was
            // not added a second time.
            Assert.Equal(new[] { "Ann", "Bob" }, held.contacts.Select(c => c.firstName));
            // Index 1 is Bob, and both of his numbers must come across in the order they were
            // given.
            Assert.Equal(new[] { "555-0101", "555-0102" }, held.contacts[1].phoneNumbers.Select(p => p.phoneNumber));
        }

        [Fact]
        public void Notes_missing_on_the_target_are_copied()
        {
            // The first note is on both devices and the second only on the source.
            source.AddNote(NoteSimulator.Note("Shopping", "milk", "1", "2"));
            source.AddNote(NoteSimulator.Note("Ideas", "garden", "3", "4"));
            target.AddNote(NoteSimulator.Note("Shopping", "milk", "1", "2"));

            Assert.Equal(ErrorCode.SUCCESS, transfer.PrepareNotesData());
            Assert.Equal(-2, (int)transfer.TransferNotes());

            // The existing note keeps its place and the copied one follows it.
            Assert.Equal(new[] { "Shopping", "Ideas" }, Devices.Notes(target).notes.Select(n => n.subject));
            Assert.Equal("garden", Devices.Notes(target).notes[1].content);
        }

        [Fact]
        public void Bookmarks_are_copied_with_their_folder_tree()
        {
            // Work has no URL, and Wiki names Work's id "2" as its last argument, so Wiki must
            // arrive nested under Work.
            source.AddBookmark(BookmarkSimulator.Bookmark("1", "News", "https://news.example", null));
            source.AddBookmark(BookmarkSimulator.Bookmark("2", "Work", null, null));
            source.AddBookmark(BookmarkSimulator.Bookmark("3", "Wiki", "https://wiki.example", "2"));
            target.AddBookmark(BookmarkSimulator.Bookmark("1", "News", "https://news.example", null));

            Assert.Equal(ErrorCode.SUCCESS, transfer.PrepareBookmarksData());
            Assert.Equal(-2, (int)transfer.TransferBookmarks());

            // The raw block counts two entries, News and Work, because Wiki sits inside Work
            // rather than beside them.
            Bookmarks* block = (Bookmarks*)target.GetBookmarks();
            Assert.Equal(2, block->count);
            // Pointer arithmetic steps past News to the second record, which must be the Work
            // folder.
            Bookmark folder = new Bookmark(block->bookmark + 1);
            // The child is reached through the folder's firstChild pointer, which checks that the
            // tree links were rebuilt on the target.
            Bookmark child = new Bookmark(folder.data->firstChild);
            Assert.True(folder.isFolder);
            Assert.Equal("Work", folder.name);
            Assert.Equal("Wiki", child.name);
            Assert.Equal("https://wiki.example", child.url);
        }

        [Fact]
        public void Calendar_events_missing_on_the_target_are_copied()
        {
            source.AddCalendars(EventSimulator.Event("09:00", "10:00", "Dentist", "Main St", ""));
            source.AddCalendars(EventSimulator.Event("12:00", "13:00", "Lunch", "Cafe", "with Ann"));
            target.AddCalendars(EventSimulator.Event("09:00", "10:00", "Dentist", "Main St", ""));

            Assert.Equal(ErrorCode.SUCCESS, transfer.PrepareCalendarsData());
            Assert.Equal(-2, (int)transfer.TransferCalendars());

            CalendarsData held = Devices.Calendars(target);
            // A single calendar shows that the new event joined the existing calendar instead of
            // arriving in one of its own.
            Assert.Single(held.calendars);
            Assert.Equal(new[] { "Dentist", "Lunch" }, held.events.Select(e => e.summary));

            // Clearing the data and parsing the target's raw block again shows that both events
            // are in the device's own calendar data.
            held.Clear();
            held.Parse((Calendarks*)target.GetCalendars());
            Assert.Equal(new[] { "Dentist", "Lunch" }, held.events.Select(e => e.summary));
        }

        [Fact]
        public void Photos_go_through_the_data_folder_to_the_target()
        {
            byte[] red = Devices.Png(Color.Red);
            source.UpLoadPhoto(PhotoSimulator.Photo(1, "/DCIM/IMG_1.png", red, 10), Devices.FolderWith("/DCIM/IMG_1.png", red));
            byte[] blue = Devices.Png(Color.Blue, 5, 2);
            Photos* inAlbum = PhotoSimulator.Photo(2, "/DCIM/IMG_2.png", blue, 20);
            // The album type is set so that the test can check it survives the copy.
            inAlbum->PhotoAlbumType = (IPhotoAlbumType)2;
            source.UpLoadPhoto(inAlbum, Devices.FolderWith("/DCIM/IMG_2.png", blue));
            target.UpLoadPhoto(PhotoSimulator.Photo(1, "/DCIM/IMG_1.png", red, 10), Devices.FolderWith("/DCIM/IMG_1.png", red));

            Assert.Equal(ErrorCode.SUCCESS, transfer.PreparePhotosData());
            Assert.Equal(ErrorCode.SUCCESS, transfer.TransferPhotos());
            // A second call without a new Prepare is expected to return -1 instead of copying
            // again.
            Assert.Equal(-1, (int)transfer.TransferPhotos());

            List<Photo> held = Devices.Photos(target).photos;
            Assert.Equal(new[] { "/DCIM/IMG_1.png", "/DCIM/IMG_2.png" }, held.Select(p => p.remotePath));
            // A width of 5 shows that the 5-pixel blue image arrived, not the red one.
            Assert.Equal(5, held[1].picData.Width);
            Assert.Equal((AlbumType)2, held[1].albumType);
            // The staged photo files must be gone from the data folder once the upload is done.
            Assert.Empty(Directory.GetFiles(dataFolder));
            // Downloading photo 2 back from the target must give the original blue bytes, under
            // the last segment of its remote path.
            Assert.Equal(1, target.DownloadPhoto(held[1].sourceData, dataFolder));
            Assert.Equal(blue, File.ReadAllBytes(Path.Combine(dataFolder, "IMG_2.png")));
        }

        [Fact]
        public void Videos_are_copied_and_uploaded_in_a_batch()
        {
            source.UploadVideo(VideoSimulator.Video("Trip", "/V/trip.mp4", 3), Devices.FolderWith("/V/trip.mp4", new byte[] { 1, 2, 3 }));
            source.UploadVideo(VideoSimulator.Video("Party", "/V/party.mp4", 2), Devices.FolderWith("/V/party.mp4", new byte[] { 4, 5 }));
            // A song on the source lets the test check that the video transfer leaves music alone.
            source.UploadMusic(MusicSimulator.Music("Band", "Album", "Song", "/M/song.mp3", 1), Devices.FolderWith("/M/song.mp3", new byte[] { 6 }));
            target.UploadVideo(VideoSimulator.Video("Trip", "/V/trip.mp4", 3), Devices.FolderWith("/V/trip.mp4", new byte[] { 1, 2, 3 }));

            Assert.Equal(ErrorCode.SUCCESS, transfer.PrepareVideosData());
            Assert.Equal(-2, (int)transfer.TransferVideos());
            Assert.Equal(new[] { "Trip", "Party" }, Devices.Videos(target).videos.Select(v => v.title));
            Assert.Empty(Devices.Musics(target).musics);

            // The third device starts empty, so afterwards it holds exactly what the batch sent.
            DeviceManager third = new DeviceManager();
            DeviceTransfer batch = new DeviceTransfer(source, third);
            // The data folder must be set before uploading, since UploadVideos takes its files
            // from there.
            batch.SetDataFilePath(dataFolder);
            List<Video> videos = Devices.Videos(source).videos;
            // Each video file is downloaded into the data folder first, so the batch upload finds
            // it there.
            foreach (Video video in videos)
                source.DownloadVideo(video.data, dataFolder);
            Assert.Equal(ErrorCode.SUCCESS, batch.UploadVideos(videos));
            Assert.Equal(new[] { "Trip", "Party" }, Devices.Videos(third).videos.Select(v => v.title));
            Assert.Equal(ErrorCode.SUCCESS, batch.DeleteLocalVideos(videos));
            // DeleteLocalVideos must remove every file the downloads put there.
            Assert.Empty(Directory.GetFiles(dataFolder));
        }

        [Fact]
        public void Music_is_copied_and_uploaded_in_a_batch()
        {
            source.UploadMusic(MusicSimulator.Music("Band", "Album", "One", "/M/one.mp3", 2), Devices.FolderWith("/M/one.mp3", new byte[] { 1, 2 }));
            source.UploadMusic(MusicSimulator.Music("Band", "Album", "Two", "/M/two.mp3", 1), Devices.FolderWith("/M/two.mp3", new byte[] { 3 }));
            // The clip checks that the music transfer does not carry videos.
            source.UploadVideo(VideoSimulator.Video("Clip", "/V/clip.mp4", 1), Devices.FolderWith("/V/clip.mp4", new byte[] { 4 }));
            target.UploadMusic(MusicSimulator.Music("Band", "Album", "One", "/M/one.mp3", 2), Devices.FolderWith("/M/one.mp3", new byte[] { 1, 2 }));

            Assert.Equal(ErrorCode.SUCCESS, transfer.PrepareMusicsData());
            Assert.Equal(-2, (int)transfer.TransferMusics());
            Assert.Equal(new[] { "One", "Two" }, Devices.Musics(target).musics.Select(m => m.title));
            Assert.Empty(Devices.Videos(target).videos);

            DeviceManager third = new DeviceManager();
            DeviceTransfer batch = new DeviceTransfer(source, third);
            batch.SetDataFilePath(dataFolder);
            List<Music> musics = Devices.Musics(source).musics;
            // The batch upload reads these downloaded files from the data folder.
            foreach (Music music in musics)
                source.DownloadMusic(music.data, dataFolder);
            Assert.Equal(ErrorCode.SUCCESS, batch.UpLoadMusics(musics));
            Assert.Equal(new[] { "One", "Two" }, Devices.Musics(third).musics.Select(m => m.title));
            Assert.Equal(ErrorCode.SUCCESS, batch.DeleteLocalMusics(musics));
            // DeleteLocalMusics must remove each downloaded song file.
            Assert.Empty(Directory.GetFiles(dataFolder));
        }

        [Fact]
        public void Books_missing_on_the_target_are_copied()
        {
            source.UploadiBook(IBookSimulator.Book("Novel", "Writer", "/B/novel.epub", 1), Devices.FolderWith("/B/novel.epub", new byte[] { 1 }));
            source.UploadiBook(IBookSimulator.Book("Poems", "Poet", "/B/poems.epub", 2), Devices.FolderWith("/B/poems.epub", new byte[] { 2, 3 }));
            target.UploadiBook(IBookSimulator.Book("Novel", "Writer", "/B/novel.epub", 1), Devices.FolderWith("/B/novel.epub", new byte[] { 1 }));

            Assert.Equal(ErrorCode.SUCCESS, transfer.PrepareiBooksData());
            Assert.Equal(-2, (int)transfer.TransferiBooks());

            List<Book> held = Devices.Books(target).books;
            Assert.Equal(new[] { "Novel", "Poems" }, held.Select(b => b.bookName));
            Assert.Equal("Poet", held[1].deviceBookAuthor);
            // The book files copied between the devices must not stay behind in the data folder.
            Assert.Empty(Directory.GetFiles(dataFolder));
        }
    }
}
