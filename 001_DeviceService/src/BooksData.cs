/*
 * Collects books from a contiguous native array and finds the books of one set that have no match
 * in another.
 */
using System;
using System.Collections.Generic;

namespace DeviceService{
	public unsafe class BooksData
	{
		public List<Book> books;

		public BooksData()
		{
			books = new List<Book>();
		}

		public void Clear(){
			books.Clear();
		}
		public BooksData op_Subtraction(BooksData param){
			if(books.Count == 0){
				return new BooksData();
			}
			BooksData result = new BooksData();
			foreach(Book b in this.books){
				if(!param.Contains(b)){
					result.books.Add(b);
				}
			}
			return result;
		}
		public void Add(Book param){
			this.books.Add(param);
		}

		public Boolean Contains(Book param){
			foreach(Book book in books){
				if(param.op_Equality(book))
				{
					return true;
				}
			}
			return false; 
		}
		/// <summary>
		/// Steps through num records at a fixed 821-byte stride, which must equal the native record
		/// size; a num of zero or less adds nothing.
		/// </summary>
		public Boolean Parse(iBookInfo* data, Int32 num){
			if(num > 0){
				iBookInfo* temp = data;
				int n = num;
				while(n-- != 0){
					books.Add(new Book(temp));
					temp = (iBookInfo*)(((byte*)temp) + 821);
				}
			}
			return true;
		}
	}
}
