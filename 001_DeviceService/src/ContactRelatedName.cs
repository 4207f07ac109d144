/*
 * Copies a native related-name entry's label, type and name as text, storing the name in
 * relatename and turning null pointers into empty strings.
 */
using System;

namespace DeviceService{
	public unsafe class ContactRelatedName
	{
		public String label;
		public String type;
		public String relatename;
		public ContactRelatedName(ZpRelatedName* param)
		{
			Parse(param);
		}

		public void Clear(){
			label = "";
			type = "";
			relatename = "";
		}

		/// <summary>
		/// All three strings must match exactly for two entries to be equal.
		/// </summary>
		public Boolean op_Equality(ContactRelatedName param){
			if(param.label == this.label
				&& param.type == this.type
				&& param.relatename == this.relatename){
				return true;
			}
			return false;
		}


		public Boolean Parse(ZpRelatedName* param){
		
			Clear();

			label = (param->label == null ? "" : Module1.FromAnsiToString(param->label));

			type = (param->type == null ? "" : Module1.FromAnsiToString(param->type));

			relatename = (param->name == null ? "" : Module1.FromAnsiToString(param->name));
	
			return true;
		}
	}
}
