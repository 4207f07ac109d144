/*
 * Turns a native track record into a managed object of strings and numbers, with helpers to reset,
 * log, compare and rewrite the title. The constructor runs Parse, which calls Clear first and then
 * fills the fields from the pointer, keeping the pointer itself in data. When op_Equality finds
 * two items with the same title that still differ, it logs both records.
 */
using System;

namespace DeviceService
{    
    public class Media
    {
        public String artist;
        public String album;
        public String title;
        public String remotePath;
        public String fileType;
        public String extend;
        public int mediatype;
        public long size;
        public int timelen;
        public long syncID;
        public int PlayListPos;
        public int TrackListPos;

        /// <summary>
        /// Nothing here frees this memory, so it is only usable as long as the native record it
        /// came from stays allocated.
        /// </summary>
        public unsafe tractInfo* data;
        public unsafe Media(tractInfo* param, int paramPlayListPos, int paramTrackListPos)
        {
            this.Parse(param, paramPlayListPos, paramTrackListPos);
        }

        /// <summary>
        /// Leaves PlayListPos, TrackListPos and data untouched.
        /// </summary>
        public virtual void Clear()
        {
            this.artist = "";
            this.album = "";
            this.title = "";
            this.remotePath = "";
            this.fileType = "";
            this.extend = "";
            this.mediatype = 0;
            this.size = 0;
            this.timelen = 0;
            this.syncID = 0;
        }

        public void print()
        {
            Logger.GetInstance().logMessage("================");
            Logger.GetInstance().logMessage("Medias");
            Logger.GetInstance().logMessage(artist);
            Logger.GetInstance().logMessage(album);
            Logger.GetInstance().logMessage(title);
            Logger.GetInstance().logMessage(remotePath);
            Logger.GetInstance().logMessage(fileType);
            Logger.GetInstance().logMessage(extend);
            Logger.GetInstance().logMessage("mediatype" + mediatype);
            Logger.GetInstance().logMessage("size" + size);
            Logger.GetInstance().logMessage("timelen" + timelen);
            Logger.GetInstance().logMessage("syncID" + syncID);
            Logger.GetInstance().logMessage("Medias End!");
            Logger.GetInstance().logMessage("================");
        }

        /// <summary>
        /// Maps ten characters to the digits 1 through 9 and then 0; for example, "AC/DC: Live?"
        /// becomes "AC3DC4 Live5".
        /// </summary>
        public virtual String ClearMediaName(String param)
        {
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
		/// This is an ordinary method, not an operator overload, so == on two Media still compares
		/// references. remotePath, timelen and syncID are not part of the match.
		/// </summary>
		public virtual bool op_Equality(Media param)
		{
			if (param.artist == this.artist && 
				param.album == this.album && 
				param.title == this.title && 
				param.fileType == this.fileType && 
				param.extend == this.extend && 
				param.mediatype == this.mediatype && 
				param.size == this.size)
				return true;
			
			// When the titles match but other fields differ, both records are logged so the
			// mismatch can be inspected.
			if(param.title == this.title)
			{
				this.print();
				param.print();
			}
			
            return false;
		}

        public virtual unsafe bool Parse(tractInfo* param, int paramPlayListPos, int paramTrackListPos)
        {
            this.Clear();
                // A string pointer of 0 or below yields "". The album is trimmed and the title
                // goes through ClearMediaName; the other strings are kept as converted.
                this.artist = (param->artistname > 0) ? Module1.FromUtf8ToString(param->artistname) : "";
                this.album = (param->albumname > 0) ? Module1.FromUtf8ToString(param->albumname).Trim() : "";
                this.title = (param->tractname > 0) ? ClearMediaName(Module1.FromUtf8ToString(param->tractname)) : "";
                this.remotePath = (param->path > 0) ? Module1.FromUtf8ToString(param->path) : "";
                this.fileType = (param->format > 0) ? Module1.FromUtf8ToString(param->format) : "";
                this.extend = (param->extend > 0) ? Module1.FromUtf8ToString(param->extend) : "";

            this.mediatype = param->mediatype;
            this.size = param->size;
            this.timelen = param->timelen;
            this.syncID = param->syncID;

            // Keeps the raw pointer, not a copy, so later reads through data see the live native
            // record.
            this.data = param;
            this.PlayListPos = paramPlayListPos;
            this.TrackListPos = paramTrackListPos;
            return true;
        }
    }
}
