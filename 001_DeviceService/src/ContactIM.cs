/*
 * Copies a native instant-messaging entry's label, type, service and user name as text, turning
 * null pointers into empty strings.
 */
using System;

namespace DeviceService{
	public unsafe class ContactIM
	{
		public String label;
		public String type;
		public String service;
		public String user;
		public ContactIM(ZpIM* param)
		{
			Parse(param);
		}

		public void Clear(){
			label = "";
			type = "";
			service = "";
			user = "";
		}

		/// <summary>
		/// All four fields must match, so the same user on a different service, or with another
		/// label, is a different entry.
		/// </summary>
		public Boolean op_Equality(ContactIM param){
			if(param.label == this.label
				&& param.type == this.type
				&& param.service == this.service
				&& param.user == this.user){
				return true;
			}
			return false;
		}

		public Boolean Parse(ZpIM* param){
		
			Clear();

			label = (param->label == null ? "" : Module1.FromAnsiToString(param->label));

			type = (param->type == null ? "" : Module1.FromAnsiToString(param->type));

			service = (param->service == null ? "" : Module1.FromAnsiToString(param->service));
	
			user = (param->user == null ? "" : Module1.FromAnsiToString(param->user));

			return true;
		}
	}
}
