/*
 * Checks the wrapper classes that read fields from unmanaged records through pointers, the logging
 * done when two notes are compared, and the H2JTool conversions. Each wrapper is checked for its
 * default with no record, its values once a record is set, and whether it reads the record again
 * on each access. The logging test looks for a unique marker in the log file beside the test
 * binaries. The HEIC test needs the heif-enc program to build its input.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using HEIC2JPGWrapper;
using NotesDataSimulate;
using VideosDataSimulate;
using Xunit;

namespace DeviceService.Tests
{
    /// <summary>The record wrappers, the Logger and the HEIC tool.</summary>
    public unsafe class WrapperTests
    {
        [Fact]
        public void Wrappers_read_through_their_records_and_give_defaults_without_one()
        {
            byte[] icon = { 9, 8, 7 };
            // The icon array is pinned so the pointer stored in the record stays valid while the
            // wrapper reads it.
            fixed (byte* iconBytes = icon)
            {
                AppListInfo_t app = new AppListInfo_t { AppSize = 100, DocumentSize = 20, IconLen = 3, Icon = iconBytes };
                AppInfoWrapper appWrapper = new AppInfoWrapper();
                Assert.Null(appWrapper.Icon);
                appWrapper.AppInfo = &app;
                Assert.Equal(100L, appWrapper.AppSize);
                Assert.Equal(20L, appWrapper.DocumentSize);
                Assert.Equal(icon, appWrapper.Icon);
            }

            MediaInfoWrapper mediaWrapper = new MediaInfoWrapper();
            Assert.Equal(-1, mediaWrapper.MediaType);
            tractInfo* video = VideoSimulator.Video("Clip", "/V/clip.mp4", 42);
            video->timelen = 7;
            video->syncID = 99;
            mediaWrapper.TractInfo = video;
            // The values below are still those of the video, so assigning null leaves the earlier
            // record in place.
            mediaWrapper.TractInfo = null;
            Assert.Equal(2, mediaWrapper.MediaType);
            Assert.Equal(42L, mediaWrapper.Size);
            Assert.Equal(7, mediaWrapper.Timelen);
            Assert.Equal(99L, mediaWrapper.ID);

            byte[] thumbnail = Devices.Png(Color.Red);
            Photos* photo = PhotosDataSimulate.PhotoSimulator.Photo(5, "/P/5.png", thumbnail, 1234);
            PhotoInfoWrapper photoWrapper = new PhotoInfoWrapper();
            Assert.Equal(-1, photoWrapper.ID);
            photoWrapper.PhotoInfo = photo;
            Assert.Equal(5, photoWrapper.ID);
            Assert.Equal(1234L, photoWrapper.DateCreated);
            Assert.Equal((long)thumbnail.Length, photoWrapper.ImageSize);
            Assert.Equal(thumbnail, photoWrapper.ThumbnailData);
            // Changing the record after assignment turns ThumbnailData to null, so the wrapper
            // reads the record on each access.
            photo->thumbdatalen = 0;
            Assert.Null(photoWrapper.ThumbnailData);
        }

        [Fact]
        public void A_near_miss_logs_both_records()
        {
            // A fresh GUID as the note content lets the search find this run's log entry and not
            // one from an earlier run.
            string marker = Guid.NewGuid().ToString();
            Note mine = new Note(NoteSimulator.Note("Plan", marker, "1", "2"));
            Note theirs = new Note(NoteSimulator.Note("Plan", "other", "1", "2"));

            // The notes differ only in content, and comparing them should write both records to
            // the log.
            Assert.False(mine.op_Equality(theirs));

            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceDataTransferDLL.log");
            // FileShare.ReadWrite lets the file open for reading while the logger may still hold
            // it open.
            using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string text = reader.ReadToEnd();
                Assert.Contains(marker, text);
                Assert.Matches(@"\d\d:\d\d:\d\d\.\d\d\d Notes Ends!", text);
            }
        }

        [Fact]
        public void Convert_turns_a_heic_file_into_a_jpeg_at_the_tool_quality()
        {
            string folder = Devices.NewFolder();
            string png = Path.Combine(folder, "in.png");
            string heic = Path.Combine(folder, "in.heic");
            File.WriteAllBytes(png, Devices.Png(Color.Orange, 64, 48));
            // heif-enc builds the HEIC input from the PNG and must be on the path.
            using (Process encoder = Process.Start(new ProcessStartInfo("heif-enc", "-o \"" + heic + "\" \"" + png + "\"") { UseShellExecute = false }))
                encoder.WaitForExit();

            string atDefault = Path.Combine(folder, "default.jpg");
            string atLow = Path.Combine(folder, "low.jpg");
            Assert.Equal(1, new H2JTool().Convert(heic, atDefault));
            Assert.Equal(1, new H2JTool(5).Convert(heic, atLow));

            using (Bitmap jpeg = new Bitmap(atDefault))
            {
                Assert.Equal(new Size(64, 48), jpeg.Size);
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, jpeg.RawFormat);
            }
            // The lower quality given to the constructor must give a smaller file than the
            // default.
            Assert.True(new FileInfo(atLow).Length < new FileInfo(atDefault).Length);
        }

        [Fact]
        public void Bytes2File_writes_the_buffer_as_it_is()
        {
            // The buffer ends in a zero byte and holds 0x80 and 0xff, so a text write or one that
            // stopped at the first zero would change it.
            byte[] buffer = { 1, 0x62, 0x75, 0x66, 0x80, 0xff, 0 };
            string path = Path.Combine(Devices.NewFolder(), "out.bin");
            // An existing, longer file checks that the write replaces the file completely rather
            // than writing over its start.
            File.WriteAllText(path, "an older, longer file");

            fixed (byte* bytes = buffer)
                H2JTool.Bytes2File((sbyte*)bytes, buffer.Length, path);

            Assert.Equal(buffer, File.ReadAllBytes(path));
        }
    }
}
