using System;
using System.Collections.Generic;
using System.Linq;

namespace DeviceService
{
    public class MusicsData
    {
        public List<Music> musics;

        public MusicsData()
        {
            this.musics = new List<Music>();
        }

        public void Clear()
        {
            this.musics.Clear();
        }

        /// <summary>
        /// Returns the tracks of this list that have no op_Equality match in param. Duplicates here
        /// are all kept. The cost is O(n*m). If this list is empty, param is never touched, so it
        /// may be null.
        /// </summary>
        public MusicsData op_Subtraction(MusicsData param)
        {
            if (this.musics.Count == 0)
            {
                return new MusicsData();
            }

            MusicsData newMusicsData = new MusicsData();

            foreach (Music data in musics)
            {
                if (!param.Contains(data))
                {
                    newMusicsData.musics.Add(data);
                }
            }

            return newMusicsData;
        }

        public void Add(Music param)
        {
            this.musics.Add(param);            
        }

        /// <summary>
        /// Linear scan using Media.op_Equality.
        /// </summary>
        public bool Contains(Music param)
        {
            foreach (Music data in musics)
            {
                if (param.op_Equality(data))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// param is the address of the media block that GetAllMedias returns: the record count at
        /// offset 0 and the address of the contiguous tractInfo array at offset 4. Only the songs
        /// (mediatype 1) are kept, each with its index in the list as TrackListPos.
        /// </summary>
        public unsafe bool Parse(int param)
        {
            int count = *(int*)param;
            tractInfo* tracks = (tractInfo*)(*(int*)(param + 4));
            for (int i = 0; i < count; i++)
            {
                if (tracks[i].mediatype == 1)
                    this.musics.Add(new Music(tracks + i, 0, i));
            }
            return true;
        }
    }
}
