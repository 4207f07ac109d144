/*
 * Holds a list of Video objects read from a native media block and supports set difference and
 * title cleanup. Parse keeps only the records of mediatype 2. Contains and op_Subtraction depend
 * on Video.op_Equality to decide which entries match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceService
{
    public class VideosData
    {
        public List<Video> videos;

        public VideosData()
        {
            this.videos = new List<Video>();
        }

        public void Clear()
        {
            this.videos.Clear();
        }

        /// <summary>
        /// Cuts the text at the first dot, then maps ten characters to digits; for example,
        /// "a:b.x.mov" becomes "a4b".
        /// </summary>
        public String ClearMediaName(String param)
        {
            int num = param.IndexOf(".");
            if (num >= 0)
                param = param.Substring(0, num );
            param = param.Replace('"', '1');
            param = param.Replace('\\', '2');
            param = param.Replace('/', '3');
            param = param.Replace(':', '4');
            param = param.Replace('?', '5');
            param = param.Replace('<', '6');
            param = param.Replace('>', '7');
            param = param.Replace('|', '8');
            param = param.Replace('*', '9');
            param = param.Replace('&', '0');
            return param;
        }

        /// <summary>
        /// Returns a new collection holding this list's videos that param does not contain, in
        /// their original order, and leaves both inputs unchanged. Each check scans all of param,
        /// so the cost grows with the size of both lists.
        /// </summary>
        public VideosData op_Subtraction(VideosData param)
        {

            if (this.videos.Count == 0)
            {
                return new VideosData();
            }

            VideosData newVideoData = new VideosData();

            foreach (Video data in videos)
            {
                if (!param.Contains(data))
                {
                    newVideoData.videos.Add(data);
                }
            }

            return newVideoData;
        }

        public void Add(Video param)
        {
            this.videos.Add(param);
        }

        public bool Contains(Video param)
        {
            foreach (Video data in videos)
            {
                if (param.op_Equality(data))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// param is the address of the media block that GetAllMedias returns: the record count at
        /// offset 0 and the address of the contiguous tractInfo array at offset 4. Only the videos
        /// (mediatype 2) are kept, each with its index in the list as TrackListPos.
        /// </summary>
        public unsafe bool Parse(int param)
        {
            // The count and the array address are both read as 4-byte ints, so the block layout
            // assumes 32-bit addresses.
            int count = *(int*)param;
            tractInfo* tracks = (tractInfo*)(*(int*)(param + 4));
            for (int i = 0; i < count; i++)
            {
                // The index i counts every record, so TrackListPos keeps the gaps: for [song,
                // video, video], the two videos get 1 and 2.
                if (tracks[i].mediatype == 2)
                    this.videos.Add(new Video(tracks + i, 0, i));
            }
            return true;
        }
    }
}
