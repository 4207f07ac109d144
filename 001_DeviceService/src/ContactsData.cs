using System;
using System.Collections.Generic;

namespace DeviceService{
	public unsafe class ContactsData
	{
		public List<Contact> contacts;

		public ContactsData()
		{
			contacts = new List<Contact>();
		}

		public void Clear(){
			contacts.Clear();
		}
		/// <summary>
		/// Returns the contacts of this set that have no equal in param; an empty set gives an
		/// empty result.
		/// </summary>
		public ContactsData op_Subtraction(ContactsData param){
			if(contacts.Count == 0){
				return new ContactsData();
			}
			ContactsData result = new ContactsData();
			foreach(Contact c in this.contacts){
				if(!param.Contains(c)){
					result.contacts.Add(c);
				}
			}
			return result;
		}
		public void Add(Contact param){
			this.contacts.Add(param);
		}

		public Boolean Contains(Contact param){
			foreach(Contact contact in contacts){
				if(param.op_Equality(contact))
				{
					return true;
				}
			}
			return false; 
		}
		/// <summary>
		/// param is the address of the contacts block: the record count at offset 0 and the address
		/// of the contiguous ZpContact array at offset 4, as in the notes block.
		/// </summary>
		public Boolean Parse(Int32 param){
			Int32 count = *(Int32*)param;
			ZpContact* temp = (ZpContact*)(*(Int32*)(param + 4));
			for(int i = 0 ; i < count ; ++ i){
				contacts.Add(new Contact(temp + i));
			}
			return true;
		}
	}
}
