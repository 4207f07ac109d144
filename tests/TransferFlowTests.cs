/*
 * Drives whole transfers between the devices of TwoDevices, which both start with the same contact
 * and the same note, so every contacts or notes transfer meets a conflict. Tests subscribe to the
 * transfer's events: Answer records each conflict question and fills in a strategy, and progress
 * handlers collect what each data type reports, before the target is read back through Devices.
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
    /// <summary>The conflict questions, the progress events and the stop, across data types.</summary>
    public unsafe class TransferFlowTests : TwoDevices
    {
        /// <summary>
        /// Questions in the order the transfer asked them.
        /// </summary>
        private readonly List<AskForTransferStrategyArgs> questions = new List<AskForTransferStrategyArgs>();

        public TransferFlowTests()
        {
            foreach (DeviceManager device in new[] { source, target })
            {
                device.AddContact(ContactSimulator.Contact("Ann", "", "Lee", "555-0100"));
                device.AddNote(NoteSimulator.Note("Shopping", "milk", "1", "2"));
            }
        }

        private void Answer(TransferStrategy strategy, bool forAll)
        {
            // The handler writes its answer into the event's args, which is how the transfer
            // receives the strategy; each call of Answer adds another handler.
            transfer.AskForTransferStrategyEvent += (sender, arg) =>
            {
                questions.Add(arg);
                arg.Strategy = (int)strategy;
                arg.StrategyIsForAll = forAll;
            };
        }

        [Fact]
        public void Each_conflict_is_asked_with_its_type_and_name()
        {
            source.AddNote(NoteSimulator.Note("Ideas", "garden", "3", "4"));
            target.AddNote(NoteSimulator.Note("Ideas", "garden", "3", "4"));
            Answer(TransferStrategy.TST_NORMAL, false);

            transfer.TransferNotes();

            // Two shared notes give two questions, Shopping before Ideas, each tagged with the
            // notes datatype key.
            Assert.Equal(new[] { "Shopping", "Ideas" }, questions.Select(q => q.DataName));
            Assert.All(questions, q => Assert.Equal("datatree_personaldata_notes", q.Datatype));
            // TST_NORMAL answered per item adds the source copies beside the target's own: 2 notes
            // already there plus 2 copied makes 4.
            Assert.Equal(4, Devices.Notes(target).notes.Count);
        }

        [Fact]
        public void An_answer_for_all_is_applied_to_that_item_and_carried_to_other_types()
        {
            Answer(TransferStrategy.TST_NORMAL, true);

            transfer.TransferContacts();
            transfer.TransferNotes();

            // One for-all answer is asked once and reused: the contacts conflict raises the only
            // question, notes then transfer without asking, and each type ends with 2 items.
            Assert.Single(questions);
            Assert.Equal(2, Devices.Contacts(target).contacts.Count);
            Assert.Equal(2, Devices.Notes(target).notes.Count);
        }

        [Fact]
        public void Skip_all_leaves_conflicts_untouched_and_ends_types_with_nothing_missing()
        {
            source.AddContact(ContactSimulator.Contact("Bob", "", "Stone"));
            Answer(TransferStrategy.TST_SKIP_ALL, true);
            List<string> messages = new List<string>();
            transfer.TransferNotesChangedEvent += (sender, arg) => messages.Add(arg.Message);

            // Skip all gives -2 for contacts, where Bob still arrives, and -1 for notes, where
            // nothing is left to copy and the last message is no_transfer_notes.
            Assert.Equal(-2, (int)transfer.TransferContacts());
            Assert.Equal(-1, (int)transfer.TransferNotes());

            Assert.Single(questions);
            // Ann stays single and Bob is added: only the conflicting item is skipped.
            Assert.Equal(new[] { "Ann", "Bob" }, Devices.Contacts(target).contacts.Select(c => c.firstName));
            Assert.Single(Devices.Notes(target).notes);
            Assert.Equal("no_transfer_notes", messages.Last());
        }

        [Fact]
        public void Every_data_type_reports_its_progress_on_its_own_event()
        {
            source.AddBookmark(BookmarkSimulator.Bookmark("1", "News", "https://news.example", null));
            source.AddCalendars(EventSimulator.Event("09:00", "10:00", "Dentist", "", ""));
            byte[] png = Devices.Png(Color.Green);
            source.UpLoadPhoto(PhotoSimulator.Photo(1, "/P/1.png", png, 1), Devices.FolderWith("/P/1.png", png));
            source.UploadVideo(VideoSimulator.Video("Clip", "/V/clip.mp4", 1), Devices.FolderWith("/V/clip.mp4", new byte[] { 1 }));
            source.UploadMusic(MusicSimulator.Music("A", "B", "Song", "/M/song.mp3", 1), Devices.FolderWith("/M/song.mp3", new byte[] { 2 }));
            source.UploadiBook(IBookSimulator.Book("Novel", "W", "/B/n.epub", 1), Devices.FolderWith("/B/n.epub", new byte[] { 3 }));
            source.AddContact(ContactSimulator.Contact("Bob", "", "Stone"));
            source.AddNote(NoteSimulator.Note("Ideas", "garden", "3", "4"));
            Dictionary<string, List<TransferProgressChangedArgs>> seen = new Dictionary<string, List<TransferProgressChangedArgs>>();
            // Each call makes a fresh list under name and returns a handler that appends to it, so
            // every event fills its own list.
            DeviceTransfer.TransferProgressChangedEventHander Record(string name)
            {
                seen[name] = new List<TransferProgressChangedArgs>();
                return (sender, arg) => seen[name].Add(arg);
            }
            transfer.TransferContactsChangedEvent += Record("contacts");
            transfer.TransferNotesChangedEvent += Record("notes");
            transfer.TransferSafariBookMarkChangedEvent += Record("bookmarks");
            transfer.TransferScheduleChangedEvent += Record("calendars");
            transfer.TransferPhotoChangedEvent += Record("photos");
            transfer.TransferVideoChangedEvent += Record("videos");
            transfer.TransferMusicChangedEvent += Record("musics");
            transfer.TransferiBookChangedEvent += Record("books");

            transfer.TransferContacts();
            transfer.TransferNotes();
            transfer.TransferBookmarks();
            transfer.TransferCalendars();
            transfer.TransferPhotos();
            transfer.TransferVideos();
            transfer.TransferMusics();
            transfer.TransferiBooks();

            // After the first two messages, the contact messages start with the item names, new
            // Bob before conflicting Ann; Substring(0, 3) keeps just the name.
            Assert.Equal(new[] { "Bob", "Ann" }, seen["contacts"].Skip(2).Select(a => a.Message.Substring(0, 3)));
            // Notes report 0.0, 0.1, 0.5 and 0.9 in turn, compared within 1e-9 by Close.
            Assert.Equal(new[] { 0.0, 0.1, 0.5, 0.9 }, seen["notes"].Select(a => a.Progress).ToArray(), new Close());
            Assert.Equal("News", seen["bookmarks"].Last().Message);
            Assert.Equal("Dentist", seen["calendars"].Last().Message);
            // Photos report four messages: the two status keys, the photo's device path, then an
            // empty one, the last at progress 1.0.
            Assert.Equal(new[] { "get_transfer_photos_doing", "get_transfer_photos_done", "/P/1.png", "" }, seen["photos"].Select(a => a.Message));
            Assert.Equal(1.0, seen["photos"].Last().Progress);
            Assert.Equal("Clip", seen["videos"].Last().Message);
            Assert.Equal("Song", seen["musics"].Last().Message);
            Assert.Equal("get_transfer_books_doing", seen["books"].First().Message);
            Assert.Equal("Novel", seen["books"].Last().Message);
        }

        [Fact]
        public void StopTransfer_ends_the_running_transfer_with_minus_3()
        {
            source.AddNote(NoteSimulator.Note("Ideas", "garden", "3", "4"));
            bool stopped = false;
            // The stop is requested from inside the transfer's own progress handler, once it
            // reports the notes done message.
            transfer.TransferNotesChangedEvent += (sender, arg) =>
            {
                if (arg.Message == "get_transfer_notes_done")
                    stopped = transfer.StopTransfer();
            };

            // The interrupted transfer returns -3, the target keeps only its own note, and a
            // second StopTransfer returns false.
            Assert.Equal(-3, (int)transfer.TransferNotes());

            Assert.True(stopped);
            Assert.False(transfer.StopTransfer());
            Assert.Single(Devices.Notes(target).notes);
        }

        private class Close : IEqualityComparer<double>
        {
            /// <summary>
            /// Values within 1e-9 count as equal, so a computed 0.1 matches despite binary
            /// rounding.
            /// </summary>
            public bool Equals(double x, double y) { return System.Math.Abs(x - y) < 1e-9; }
            /// <summary>
            /// A constant hash puts every value in one bucket so that only Equals decides, since
            /// values close enough to be equal must hash alike.
            /// </summary>
            public int GetHashCode(double value) { return 0; }
        }
    }
}
