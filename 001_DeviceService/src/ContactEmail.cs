/*
 * Copies a native contact email's label, type and address as text, turning null pointers into
 * empty strings.
 */
using System;

namespace DeviceService{
	public unsafe class ContactEmail
	{
		public String label;
		public String type;
		public String email;
		public ContactEmail(ZpEmail* param)
		{
			Parse(param);
		}

		public void Clear(){
			label = "";
			type = "";
			email = "";
		}

		/// <summary>
		/// Equal only when label, type and address all match, so the same address under two labels
		/// counts as different.
		/// </summary>
		public Boolean op_Equality(ContactEmail param){
			if(param.label == this.label
				&& param.type == this.type
				&& param.email == this.email){
				return true;
			}
			return false;
		}

		public Boolean Parse(ZpEmail* param){
		
			Clear();

			label = (param->label == null ? "" : Module1.FromAnsiToString(param->label));

			type = (param->type == null ? "" : Module1.FromAnsiToString(param->type));

			email = (param->email == null ? "" : Module1.FromAnsiToString(param->email));
	
			return true;
		}
	}
}
