/*
 * Converts a native note record into five managed strings and supports reset, logging and
 * field-by-field comparison. The constructor calls Parse, which clears the strings, reads each
 * UTF-8 pointer and stores the raw pointer in data.
 */
using System;
using Microsoft.VisualC;
namespace DeviceService
{
    public class Note
    {
        public String subject;
        public String content;
        public String createdTime;
        public String modifiedTime;
        public String type;

        /// <summary>
        /// Nothing here frees this memory, so it is only usable while the native note it points to
        /// stays allocated.
        /// </summary>
        public unsafe ZpNote *data;

        public unsafe Note(ZpNote *param)
        {
            this.Parse(param);
        }

        /// <summary>
        /// Resets the strings only; data keeps its old pointer.
        /// </summary>
        public void Clear()
        {
            this.subject = "";
            this.content = "";
            this.createdTime = "";
            this.modifiedTime = "";
            this.type = "";
        }

        public void Print()
        {
            Logger.GetInstance().logMessage("================");
            Logger.GetInstance().logMessage("Notes");
           
            Logger.GetInstance().logMessage(subject);
            Logger.GetInstance().logMessage(content);
            Logger.GetInstance().logMessage(createdTime);
            Logger.GetInstance().logMessage(modifiedTime);
            Logger.GetInstance().logMessage(type);
            Logger.GetInstance().logMessage("Notes Ends!");
            Logger.GetInstance().logMessage("================");
        }

		/// <summary>
		/// This is a plain method, not an operator overload, so == on Note still compares
		/// references. All five strings must match exactly.
		/// </summary>
		public bool op_Equality(Note param)
		{
			if (param.subject == this.subject && 
				param.content == this.content && 
				param.createdTime == this.createdTime && 
				param.modifiedTime == this.modifiedTime && 
				param.type == this.type)
				return true;
			
			// If the subject is the same but other fields differ, both notes are logged to show
			// the difference.
			if(param.subject == this.subject)
			{
				this.Print();
				param.Print();
			}
			
			return false;
		}

        public unsafe bool Parse(ZpNote* param)
        {
            this.Clear();

                // A pointer of 0 or below gives "", so a missing field never becomes null.
                this.subject = (param->subject > 0) ? Module1.FromUtf8ToString(param->subject) : "";
                this.content = (param->content > 0) ? Module1.FromUtf8ToString(param->content) : "";
                this.createdTime = (param->createTime > 0) ? Module1.FromUtf8ToString(param->createTime) : "";
                this.modifiedTime = (param->modifyTime > 0) ? Module1.FromUtf8ToString(param->modifyTime) : "";
                this.type = (param->type > 0) ? Module1.FromUtf8ToString(param->type) : "";
            this.data = param;

            return true;
        }
    }
   
}
