/*
 * Copies the eight text fields of a native contact address, decoding each with FromAnsiToString
 * and using an empty string for a null pointer.
 */
using System;

namespace DeviceService{
	public unsafe class ContactAddress
	{
		public String label;
		public String type;
		public String street;
		public String postalCode;
		public String city;
		public String state;
		public String country;
		public String countryCode;
		/// <summary>
		/// param is dereferenced without a check, so it must point to a valid record.
		/// </summary>
		public ContactAddress(ZpContactAddress* param)
		{
			Parse(param);
		}

		public void Clear(){
			label = "";
			type = "";
			street = "";
			postalCode = "";
			city = "";
			state = "";
			country = "";
			countryCode = "";
		}

		/// <summary>
		/// Two addresses match only when all eight fields are equal, compared ordinally and
		/// case-sensitively, so "Main St" and "main st" differ.
		/// </summary>
		public Boolean op_Equality(ContactAddress param){
			if(param.label == this.label
				&& param.type == this.type
				&& param.street == this.street
				&& param.postalCode == this.postalCode
				&& param.city == this.city
				&& param.state == this.state
				&& param.country == this.country
				&& param.countryCode == this.countryCode){
				return true;
			}
			return false;
		}

		public Boolean Parse(ZpContactAddress* param){
		
			Clear();

			label = (param->label == null ? "" : Module1.FromAnsiToString(param->label));

			type = (param->type == null ? "" : Module1.FromAnsiToString(param->type));

			street = (param->street == null ? "" : Module1.FromAnsiToString(param->street));
	
			postalCode = (param->postalCode == null ? "" : Module1.FromAnsiToString(param->postalCode));
	
			city = (param->city == null ? "" : Module1.FromAnsiToString(param->city));
	
			state = (param->state == null ? "" : Module1.FromAnsiToString(param->state));
	
			country = (param->country == null ? "" : Module1.FromAnsiToString(param->country));
	
			countryCode = (param->countryCode == null ? "" : Module1.FromAnsiToString(param->countryCode));
	
			return true;
		}
	}
}
