/*
 * Copies a native phone entry's label, type and number as text, turning null pointers into empty
 * strings.
 */
using System;

namespace DeviceService{
	public unsafe class ContactPhoneNumber
	{
		public String label;
		public String type;
		public String phoneNumber;
		public ContactPhoneNumber(ZpPhoneNumber* param)
		{
			Parse(param);
		}

		public void Clear(){
			label = "";
			type = "";
			phoneNumber = "";
		}

		/// <summary>
		/// Only the number is compared, so "555" labelled home equals "555" labelled work. The text
		/// must still match exactly, spacing included.
		/// </summary>
		public Boolean op_Equality(ContactPhoneNumber param){
			return param.phoneNumber == this.phoneNumber;
		}

		public Boolean Parse(ZpPhoneNumber* param){
		
			Clear();

			label = (param->label == null ? "" : Module1.FromAnsiToString(param->label));

			type = (param->type == null ? "" : Module1.FromAnsiToString(param->type));

			phoneNumber = (param->phoneNumber == null ? "" : Module1.FromAnsiToString(param->phoneNumber));
	
			return true;
		}
	}
}
