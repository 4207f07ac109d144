/*
 * Copies one native bookmark node into managed strings and numbers and keeps the node pointer in
 * data, which BookmarksData follows to reach child nodes. Parse first calls Clear. It then reads
 * the folder flag and position from raw byte offsets and reads the four strings through the node's
 * UTF-8 pointers, turning null pointers into empty strings.
 */
using System;

namespace DeviceService{
	public unsafe class Bookmark
	{
		public Boolean isFolder;
		public String pKey;
		public String name;
		public Int32 position;
		public String url;
		public String parentKey;
		public ZpBookmark* data;

		public Bookmark(ZpBookmark* param)
		{
			Parse(param);
		}

		public void Clear(){
			isFolder = false;
			pKey = "";
			name = "";
			position = 0;
			url = "";
			parentKey = "";
			data = null;
		}

		public void Print(){
			Logger.GetInstance().logMessage("Bookmarks");
			Logger.GetInstance().logMessage("===========================");
			Logger.GetInstance().logMessage(isFolder == true ? "yes" : "no");
			Logger.GetInstance().logMessage(pKey);
			Logger.GetInstance().logMessage(Module1.FromUtf8ToString(Module1.FromStringHandleToAnsi(name)));
			Logger.GetInstance().logMessage(String.Format("position:{0}",position));
			Logger.GetInstance().logMessage(url);
			Logger.GetInstance().logMessage(parentKey);
			Logger.GetInstance().logMessage("===========================");
			Logger.GetInstance().logMessage("Bookmarks End!");
		}

		/// <summary>
		/// Position and data are ignored. When name and url agree but the folder flag, key or
		/// parent key differ, both bookmarks are logged before returning false.
		/// </summary>
		public Boolean op_Equality(Bookmark param){
			if(param.isFolder == this.isFolder 
				&& param.pKey == this.pKey 
				&& param.name == this.name 
				&& param.url == this.url 
				&& param.parentKey == this.parentKey){
				return true;
			}else{
				if(param.name == this.name 
					&& param.url == this.url){
					Print();
					param.Print();
				}
				return false;
			}
		}

		public Boolean Parse(ZpBookmark* param){
		
			Clear();

			isFolder = *((byte*)param) != 0;

			pKey = (param->pKey == null ? "" : Module1.FromUtf8ToString(param->pKey));

			name = (param->name == null ? "" : Module1.FromUtf8ToString(param->name));

			// This value is read at byte offset 17 rather than through a struct field, so it
			// depends on the native layout.
			position = *(Int32*)(((byte*)param) + 17);
		
			url = (param->url == null ? "" : Module1.FromUtf8ToString(param->url));

			parentKey = (param->parentKey == null ? "" : Module1.FromUtf8ToString(param->parentKey));

			data = param;

			return true;
		}
	}
}
