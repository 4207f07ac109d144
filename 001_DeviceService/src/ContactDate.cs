/*
 * Copies a native contact date's label, type and date text, turning a null pointer into an empty
 * string; the date is kept as text and is not parsed.
 */
using System;

namespace DeviceService{
	public unsafe class ContactDate
	{
		public String label;
		public String type;
		public String date;
		public ContactDate(ZpDate* param)
		{
			Parse(param);
		}

		public void Clear(){
			label = "";
			type = "";
			date = "";
		}

		/// <summary>
		/// All three strings must match exactly for two dates to be equal.
		/// </summary>
		public Boolean op_Equality(ContactDate param){
			if(param.label == this.label
				&& param.type == this.type
				&& param.date == this.date){
				return true;
			}
			return false;
		}

		public Boolean Parse(ZpDate* param){
		
			Clear();

			label = (param->label == null ? "" : Module1.FromAnsiToString(param->label));

			type = (param->type == null ? "" : Module1.FromAnsiToString(param->type));

			date = (param->date == null ? "" : Module1.FromAnsiToString(param->date));
	
			return true;
		}
	}
}
