/*
 * Flattens a native bookmark tree into one list and works out which bookmarks of one set have no
 * match in another.
 */
using System;
using System.Collections.Generic;

namespace DeviceService{
	public unsafe class BookmarksData
	{
		public List<Bookmark> bookmarks;

		public BookmarksData()
		{
			bookmarks = new List<Bookmark>();
		}

		public void Clear(){
			bookmarks.Clear();
		}
		/// <summary>
		/// Keeps, in order, each bookmark that has no op_Equality match in param; an empty list
		/// gives an empty result.
		/// </summary>
		public BookmarksData op_Subtraction(BookmarksData param){
			if(bookmarks.Count == 0){
				return new BookmarksData();
			}
			BookmarksData result = new BookmarksData();
			foreach(Bookmark b in this.bookmarks){
				if(!param.Contains(b)){
					result.bookmarks.Add(b);
				}
			}
			return result;
		}
		public void Add(Bookmark param){
			this.bookmarks.Add(param);
		}

		public Boolean Contains(Bookmark param){
			foreach(Bookmark book in bookmarks){
				if(param.op_Equality(book))
				{
					return true;
				}
			}
			return false; 
		}
		public Boolean Parse(Bookmarks* param){
			if (param->count > 0)
			{
				ZpBookmark* pZpbookmark = (ZpBookmark*)param->bookmark;
				for (int ix = 0; ix < param->count; ++ix)
				{
					this.bookmarks.Add(new Bookmark(pZpbookmark + ix));
				}
			}

			// Count is re-read on each pass, so appended children are scanned too and the whole
			// tree is flattened level by level. For example, a root with children A and B, where B
			// has child C, yields root, A, B, C.
			for(int i = 0 ; i < bookmarks.Count ; ++ i){
				ZpBookmark* temp = (ZpBookmark*)bookmarks[i].data->firstChild;
				while(temp != null){
					bookmarks.Add(new Bookmark(temp));
					temp = (ZpBookmark*)temp->next;
				}
			}

			return true;
		}
	}
}
