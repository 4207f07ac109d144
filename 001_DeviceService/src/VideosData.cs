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
        /// Cuts at the first dot, not the last, then replaces reserved characters with digits.
        /// "my.clip.mp4" becomes "my", and "a:b.mov" becomes "a4b". A name without a dot only gets
        /// the replacements.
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
        /// Same set difference as for music: returns the videos here with no op_Equality match in
        /// param. If this list is empty, a new empty set is returned and param may be null.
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

        /// <summary>
        /// Linear scan using op_Equality.
        /// </summary>
        public bool Contains(Video param)
        {
            foreach (Video data in videos)
            {
                if (param.op_Equality(data))
                    return true;
            }
            return false;
        }
    }
}
