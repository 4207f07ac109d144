/*
 * Copies a native contact URL's label, type and address as text, turning null pointers into empty
 * strings.
 */
using System;

namespace DeviceService{
	public unsafe class ContactUrl
	{
		public String label;
		public String type;
		public String url;
		
		public ContactUrl(ZpUrl* param)
		{
			Parse(param);
		}

		public void Clear(){
			label = "";
			type = "";
			url = "";
		}

		/// <summary>
		/// Label, type and URL must all match exactly, so a URL that differs only in letter case
		/// counts as different.
		/// </summary>
		public Boolean op_Equality(ContactUrl param){
			if(param.label == this.label
				&& param.type == this.type
				&& param.url == this.url){
				return true;
			}
			return false;
		}

		public Boolean Parse(ZpUrl* param){
		
			Clear();

			label = (param->label == null ? "" : Module1.FromAnsiToString(param->label));

			type = (param->type == null ? "" : Module1.FromAnsiToString(param->type));

			url = (param->url == null ? "" : Module1.FromAnsiToString(param->url));

			return true;
		}
	}
}
