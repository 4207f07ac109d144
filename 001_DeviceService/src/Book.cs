/*
 * Copies one fixed-layout native book record into managed fields so that sets of books can be
 * compared. The constructor runs Parse, which resets the fields with Clear and then reads strings
 * and numbers at fixed byte offsets from the record pointer. Parse keeps that pointer in data.
 * op_Equality decides matches for BooksData.Contains, and print dumps the fields through the
 * shared Logger. Parse never fills deviceBookPath, so it stays empty.
 */
using System;

namespace DeviceService{
	public unsafe class Book
	{
		public String bookName;
		public Int32 bookType;
		public Int64 bookSize;
		public String deviceBookName;
		public String deviceBookAuthor;
		public Boolean bookExistFlag;
		public String deviceBookPath;
		public Int64 timeStamp;
		public iBookInfo* data;

		public Book(iBookInfo* param)
		{
			Parse(param);
		}

		public void Clear(){
			bookName = "";
			bookType = 0;
			bookSize = 0;
			deviceBookName = "";
			deviceBookAuthor = "";
			bookExistFlag = false;
			deviceBookPath = "";
			timeStamp = 0;
		}

		public void print(){
			Logger.GetInstance().logMessage("===========");
			Logger.GetInstance().logMessage("Books");
			Logger.GetInstance().logMessage(bookName);
			Logger.GetInstance().logMessage(String.Format("bookType{0}",bookType));
			Logger.GetInstance().logMessage(String.Format("bookSize{0}",bookSize));
			Logger.GetInstance().logMessage(deviceBookName);
			Logger.GetInstance().logMessage(deviceBookAuthor);
			Logger.GetInstance().logMessage(deviceBookPath);
			Logger.GetInstance().logMessage(String.Format("timeStamp{0}",timeStamp));
			Logger.GetInstance().logMessage("Books End!");
			Logger.GetInstance().logMessage("===========");
		}

		/// <summary>
		/// Maps each of ten punctuation characters to a digit, so "a/b:c" becomes "a3b4c"; other
		/// characters are unchanged.
		/// </summary>
		public String ClearBookName(String param){
			param = param.Replace('"', '1');
            param = param.Replace('\\','2');
            param = param.Replace('/' ,'3');
            param = param.Replace(':' ,'4');
            param = param.Replace('?' ,'5');
            param = param.Replace('<' ,'6');
            param = param.Replace('>' ,'7');
            param = param.Replace('|' ,'8');
            param = param.Replace('*' ,'9');
			param = param.Replace('&', '0');
			return param;
		}

		/// <summary>
		/// Only the name, type, author and exist flag count; size, device name, path and timestamp
		/// may differ. When the names match but another of these fields does not, both books are
		/// logged before returning false.
		/// </summary>
		public Boolean op_Equality(Book param){
			if(param.bookName == this.bookName
				&& param.bookType == this.bookType
				&& param.deviceBookAuthor == this.deviceBookAuthor 
				&& param.bookExistFlag == this.bookExistFlag)
			{
				return true;
			}else{
				if(param.bookName == this.bookName){
					param.print();
					this.print();
				}
				return false;
			}
		}
		public Boolean Parse(iBookInfo* param){
		
			Clear();

			bookName = (param == null ? "" : ClearBookName(Module1.FromUtf8ToString((sbyte*)param)));

			// Numbers are read at raw byte offsets that must match the native layout. The last
			// field, an 8-byte timestamp at offset 813, ends at 821, which is the stride BooksData
			// uses to step between records.
			bookType = *(Int32*)(((byte*)param) + 200);

			bookSize = *(Int64*)(((byte*)param) + 204);

			iBookInfo* deviceBookNameTemp = (iBookInfo*)(((byte*)param) + 212);

			deviceBookName = (deviceBookNameTemp == null ? "" : Module1.FromUtf8ToString((sbyte*)deviceBookNameTemp));

			iBookInfo* deviceBookAuthorTemp = (iBookInfo*)(((byte*)param) + 412);

			deviceBookAuthor = (deviceBookAuthorTemp == null ? "" : Module1.FromUtf8ToString((sbyte*)deviceBookAuthorTemp));

			bookExistFlag = *(byte*)(((byte*)param) + 612) != 0;

			timeStamp = *(Int64*)(((byte*)param) + 813);

			data = param;

			return true;
		}
	}
}
