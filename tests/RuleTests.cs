/*
 * Checks the rules the transfers rest on by building native records with the simulators and
 * comparing the wrapper objects. The equality tests show which fields each type counts and which
 * it ignores. Other tests check what survives a set difference, and drive a DeviceTransfer between
 * fresh simulated devices for Prepare results, a failing photo copy, a failing batch upload and
 * the cleaning of names.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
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
    /// <summary>The rules the transfers rest on: equality, difference, Prepare results, retries, names.</summary>
    public unsafe class RuleTests
    {
        private static sbyte* Text(string text)
        {
            // Returns an ANSI copy of text in unmanaged memory, for setting one string field of a
            // record by hand.
            return (sbyte*)Marshal.StringToHGlobalAnsi(text);
        }

        [Fact]
        public void Contacts_are_equal_when_names_match_and_parts_match_item_by_item()
        {
            Contact ann = new Contact(ContactSimulator.Contact("Ann", "", "Lee", "1", "2"));
            ZpContact* relabelled = ContactSimulator.Contact("Ann", "", "Lee", "1", "2");
            // Only the label of the first phone number differs, and the next assert expects the
            // contacts to stay equal, so phone labels don't count.
            relabelled->phoneNumbers[0].label = Text("work");

            Assert.True(ann.op_Equality(new Contact(relabelled)));
            // A different middle name, the same numbers in swapped order, and one number fewer
            // each break equality: parts are matched by position and by count.
            Assert.False(ann.op_Equality(new Contact(ContactSimulator.Contact("Ann", "M", "Lee", "1", "2"))));
            Assert.False(ann.op_Equality(new Contact(ContactSimulator.Contact("Ann", "", "Lee", "2", "1"))));
            Assert.False(ann.op_Equality(new Contact(ContactSimulator.Contact("Ann", "", "Lee", "1"))));

            ZpEmail home = new ZpEmail { label = Text("home"), email = Text("a@b.c") };
            ZpEmail work = new ZpEmail { label = Text("work"), email = Text("a@b.c") };
            // Unlike phone labels, email labels do count: the same address labelled home and work
            // gives unequal emails.
            Assert.False(new ContactEmail(&home).op_Equality(new ContactEmail(&work)));
        }

        [Fact]
        public void Notes_bookmarks_and_events_compare_their_own_fields()
        {
            Note note = new Note(NoteSimulator.Note("Plan", "text", "1", "2"));
            Assert.True(note.op_Equality(new Note(NoteSimulator.Note("Plan", "text", "1", "2"))));
            // Only the last argument differs, "2" against "3", and that alone makes the notes
            // unequal.
            Assert.False(note.op_Equality(new Note(NoteSimulator.Note("Plan", "text", "1", "3"))));

            Bookmark bookmark = new Bookmark(BookmarkSimulator.Bookmark("3", "Wiki", "https://w", "2"));
            ZpBookmark* moved = BookmarkSimulator.Bookmark("3", "Wiki", "https://w", "2");
            // Position is ignored, as the moved bookmark still equals the original; setting only
            // the last argument to null does make a difference.
            moved->position = 7;
            Assert.True(bookmark.op_Equality(new Bookmark(moved)));
            Assert.False(bookmark.op_Equality(new Bookmark(BookmarkSimulator.Bookmark("3", "Wiki", "https://w", null))));

            CalendarEvent lunch = new CalendarEvent(EventSimulator.Event("12", "13", "Lunch", "Cafe", ""));
            // Only the last argument differs, "" against "late", and the events are unequal.
            Assert.False(lunch.op_Equality(new CalendarEvent(EventSimulator.Event("12", "13", "Lunch", "Cafe", "late"))));

            ZpCalendark one = new ZpCalendark { title = Text("Home"), eventCount = 1, events = EventSimulator.Event("1", "2", "A", "", "") };
            ZpCalendark other = new ZpCalendark { title = Text("Home"), eventCount = 1, events = EventSimulator.Event("3", "4", "B", "", "") };
            // Calendars with the same title compare equal even though their single events differ,
            // until readOnly changes. Taking &one is allowed because locals are fixed variables.
            Assert.True(new Calendar(&one).op_Equality(new Calendar(&other)));
            other.readOnly = 1;
            Assert.False(new Calendar(&one).op_Equality(new Calendar(&other)));
        }

        [Fact]
        public void Media_books_and_photos_ignore_where_they_are_stored()
        {
            Music song = new Music(MusicSimulator.Music("Band", "Album", "Song", "/M/a.mp3", 10), 0, 0);
            // A trailing space in "Album " and another path still give an equal song, while a
            // change in the last number alone does not.
            Assert.True(song.op_Equality(new Music(MusicSimulator.Music("Band", "Album ", "Song", "/M/b.mp3", 10), 0, 0)));
            Assert.False(song.op_Equality(new Music(MusicSimulator.Music("Band", "Album", "Song", "/M/a.mp3", 11), 0, 0)));

            Book book = new Book(IBookSimulator.Book("Novel", "Writer", "/B/a.epub", 1));
            // Books ignore the path and the last number but count the author.
            Assert.True(book.op_Equality(new Book(IBookSimulator.Book("Novel", "Writer", "/B/b.epub", 2))));
            Assert.False(book.op_Equality(new Book(IBookSimulator.Book("Novel", "Other", "/B/a.epub", 1))));

            byte[] png = Devices.Png(Color.Red);
            Photo photo = new Photo(PhotoSimulator.Photo(1, "/P/1.png", png, 5));
            Assert.True(photo.op_Equality(new Photo(PhotoSimulator.Photo(1, "/P/1.png", png, 5))));
            // Photos, unlike songs and books, count their device path: the same image under
            // /P/2.png is a different photo.
            Assert.False(photo.op_Equality(new Photo(PhotoSimulator.Photo(1, "/P/2.png", png, 5))));
        }

        [Fact]
        public void Subtraction_keeps_only_what_the_other_set_lacks()
        {
            NotesData notes = new NotesData();
            NotesData others = new NotesData();
            foreach (string subject in new[] { "a", "b", "c" })
                notes.Add(new Note(NoteSimulator.Note(subject, "", "", "")));
            others.Add(new Note(NoteSimulator.Note("b", "", "", "")));

            // Subtraction keeps the left set's order: a, b, c minus b leaves a, c. A null right
            // side is accepted, and an empty left side stays empty.
            Assert.Equal(new[] { "a", "c" }, notes.op_Subtraction(others).notes.Select(n => n.subject));
            Assert.Empty(new NotesData().op_Subtraction(null).notes);

            CalendarsData eventsOnly = new CalendarsData();
            eventsOnly.Add(new CalendarEvent(EventSimulator.Event("1", "2", "A", "", "")));
            // An event added straight to a CalendarsData does not survive subtraction, even
            // against an empty set.
            Assert.Empty(eventsOnly.op_Subtraction(new CalendarsData()).events);
        }

        [Fact]
        public void Prepare_returns_fail_when_the_target_lacks_nothing()
        {
            DeviceManager source = new DeviceManager();
            DeviceManager target = new DeviceManager();
            byte[] png = Devices.Png(Color.Blue);
            // Both devices get the same item of each type, each upload reading its file from a
            // folder made for it, so the target lacks nothing.
            foreach (DeviceManager device in new[] { source, target })
            {
                device.AddContact(ContactSimulator.Contact("Ann", "", "Lee"));
                device.AddNote(NoteSimulator.Note("Plan", "", "", ""));
                device.AddBookmark(BookmarkSimulator.Bookmark("1", "News", "https://n", null));
                device.AddCalendars(EventSimulator.Event("1", "2", "A", "", ""));
                device.UpLoadPhoto(PhotoSimulator.Photo(1, "/P/1.png", png, 1), Devices.FolderWith("/P/1.png", png));
                device.UploadVideo(VideoSimulator.Video("Clip", "/V/c.mp4", 1), Devices.FolderWith("/V/c.mp4", new byte[] { 1 }));
                device.UploadMusic(MusicSimulator.Music("A", "B", "Song", "/M/s.mp3", 1), Devices.FolderWith("/M/s.mp3", new byte[] { 1 }));
                device.UploadiBook(IBookSimulator.Book("Novel", "W", "/B/n.epub", 1), Devices.FolderWith("/B/n.epub", new byte[] { 1 }));
            }
            DeviceTransfer transfer = new DeviceTransfer(source, target);

            // With nothing to send, every Prepare call is expected to return FAIL.
            Assert.Equal(ErrorCode.FAIL, transfer.PrepareContactsData());
            Assert.Equal(ErrorCode.FAIL, transfer.PrepareNotesData());
            Assert.Equal(ErrorCode.FAIL, transfer.PrepareBookmarksData());
            Assert.Equal(ErrorCode.FAIL, transfer.PrepareCalendarsData());
            Assert.Equal(ErrorCode.FAIL, transfer.PreparePhotosData());
            Assert.Equal(ErrorCode.FAIL, transfer.PrepareVideosData());
            Assert.Equal(ErrorCode.FAIL, transfer.PrepareMusicsData());
            Assert.Equal(ErrorCode.FAIL, transfer.PrepareiBooksData());
        }

        [Fact]
        public void Photos_that_cannot_be_copied_give_minus_2_after_three_passes()
        {
            DeviceManager source = new DeviceManager();
            DeviceManager target = new DeviceManager();
            DeviceTransfer transfer = new DeviceTransfer(source, target);
            // The data folder path points to a subfolder that is never created.
            transfer.SetDataFilePath(System.IO.Path.Combine(Devices.NewFolder(), "missing"));
            // While the source has no photos, TransferPhotos returns FAIL.
            Assert.Equal(ErrorCode.FAIL, transfer.TransferPhotos());

            byte[] png = Devices.Png(Color.Blue);
            source.UpLoadPhoto(PhotoSimulator.Photo(1, "/P/1.png", png, 1), Devices.FolderWith("/P/1.png", png));
            List<double> progress = new List<double>();
            transfer.TransferPhotoChangedEvent += (sender, arg) => progress.Add(arg.Progress);

            // With the data folder absent, the photo is not copied: the call returns -2, the
            // target gets no photo, and progress never goes past 0.1.
            Assert.Equal(-2, (int)transfer.TransferPhotos());
            Assert.Empty(Devices.Photos(target).photos);
            Assert.Equal(0.1, progress.Max());
        }

        [Fact]
        public void A_batch_upload_fails_when_a_file_is_not_in_the_data_folder()
        {
            DeviceManager source = new DeviceManager();
            source.UploadVideo(VideoSimulator.Video("Clip", "/V/c.mp4", 1), Devices.FolderWith("/V/c.mp4", new byte[] { 1 }));
            DeviceTransfer transfer = new DeviceTransfer(source, new DeviceManager());
            transfer.SetDataFilePath(Devices.NewFolder());

            // The video was uploaded from one folder, but the transfer's data folder is another,
            // empty one, so the batch upload finds no file and returns FAIL.
            Assert.Equal(ErrorCode.FAIL, transfer.UploadVideos(Devices.Videos(source).videos));
        }

        [Fact]
        public void Names_are_cleaned_of_reserved_characters()
        {
            Book book = new Book(IBookSimulator.Book("a/b:c", "", "/B/x.epub", 1));
            Assert.Equal("a3b4c", book.bookName);
            // Each of the ten reserved characters maps to a digit by its place in this list, " to
            // 1, \ to 2, / to 3, : to 4 and on to & as 0, which is how "a/b:c" became "a3b4c".
            Assert.Equal("1234567890", book.ClearBookName("\"\\/:?<>|*&"));

            Video video = new Video(VideoSimulator.Video("A/B:C.mov", "/V/x.mov", 1), 0, 0);
            // The dot before the extension survives in a video title: "A/B:C.mov" becomes
            // "A3B4C.mov".
            Assert.Equal("A3B4C.mov", video.title);

            VideosData videos = new VideosData();
            // ClearMediaName cuts at the first dot and also replaces reserved characters:
            // "my.clip.mp4" gives "my" and "a:b.mov" gives "a4b".
            Assert.Equal("my", videos.ClearMediaName("my.clip.mp4"));
            Assert.Equal("a4b", videos.ClearMediaName("a:b.mov"));
        }
    }
}
