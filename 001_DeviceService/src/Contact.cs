/*
 * Contact copies a native ZpContact record into managed fields: three names and seven lists, one
 * for each kind of part. The constructor creates the lists and then calls Parse. Parse clears
 * everything, decodes the names, wraps each record of every native part array using that array's
 * count, and keeps the pointer in data. op_Equality compares two contacts through Match, so both
 * the part counts and their order must agree.
 */
using System;
using System.Collections.Generic;

namespace DeviceService{
	public unsafe class Contact
	{
		public String firstName;
		public String middleName;
		public String lastName;
		public List<ContactAddress> addresses;
		public List<ContactDate> dates;
		public List<ContactEmail> emails;
		public List<ContactIM> ims;
		public List<ContactPhoneNumber> phoneNumbers;
		public List<ContactRelatedName> relatedNames;
		public List<ContactUrl> urls;
		/// <summary>
		/// Parse stores the pointer itself and copies nothing, so data is usable only while the
		/// caller's record is still in memory. Clear resets it to null.
		/// </summary>
		public ZpContact* data;

		public Contact(ZpContact* param)
		{
			// The lists must exist before Parse runs, because Parse starts with Clear, which calls
			// Clear on every list. A null list would throw there.
			addresses = new List<ContactAddress>();
			dates = new List<ContactDate>();
			emails = new List<ContactEmail>();
			ims = new List<ContactIM>();
			phoneNumbers = new List<ContactPhoneNumber>();
			relatedNames = new List<ContactRelatedName>();
			urls = new List<ContactUrl>();
			Parse(param);
		}

		public void Clear(){
			// Names reset to empty rather than null, the same value Parse gives a missing name.
			firstName = "";
			middleName = "";
			lastName = "";
			addresses.Clear();
			dates.Clear();
			emails.Clear();
			ims.Clear();
			phoneNumbers.Clear();
			relatedNames.Clear();
			urls.Clear();
			data = null;
		}

		/// <summary>
		/// Equal when the three names match and each part list matches item by item through the
		/// part's own op_Equality, so a phone number compares only its number.
		/// </summary>
		public Boolean op_Equality(Contact param){
			// A null param throws NullReferenceException at the first field access.
			return param.firstName == this.firstName
				&& param.middleName == this.middleName
				&& param.lastName == this.lastName
				&& Match(addresses, param.addresses, (a, b) => a.op_Equality(b))
				&& Match(dates, param.dates, (a, b) => a.op_Equality(b))
				&& Match(emails, param.emails, (a, b) => a.op_Equality(b))
				&& Match(ims, param.ims, (a, b) => a.op_Equality(b))
				&& Match(phoneNumbers, param.phoneNumbers, (a, b) => a.op_Equality(b))
				&& Match(relatedNames, param.relatedNames, (a, b) => a.op_Equality(b))
				&& Match(urls, param.urls, (a, b) => a.op_Equality(b));
		}

		private static Boolean Match<T>(List<T> mine, List<T> theirs, Func<T, T, Boolean> equal){
			// The comparison is positional. Lists [A, B] and [B, A] hold the same items but are
			// not equal. Lists of different lengths fail here without calling equal.
			if(mine.Count != theirs.Count){
				return false;
			}
			for(int i = 0 ; i < mine.Count ; ++ i){
				if(!equal(mine[i], theirs[i])){
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Names are decoded as ANSI like the parts; null becomes empty. Each part array holds its
		/// count of contiguous records.
		/// </summary>
		public Boolean Parse(ZpContact* param){

			// Clearing first makes a second Parse replace the contact's contents instead of
			// appending to them.
			Clear();

			// A null pointer gives "", so a contact with no middle name equals one whose middle
			// name is empty.
			firstName = (param->firstName == null ? "" : Module1.FromAnsiToString(param->firstName));

			middleName = (param->middleName == null ? "" : Module1.FromAnsiToString(param->middleName));

			lastName = (param->lastName == null ? "" : Module1.FromAnsiToString(param->lastName));

			// param->addresses + i moves one whole ZpContactAddress per step. A count of 0 or less
			// adds nothing.
			for(int i = 0 ; i < param->addressCount ; ++ i){
				addresses.Add(new ContactAddress(param->addresses + i));
			}
			for(int i = 0 ; i < param->dateCount ; ++ i){
				dates.Add(new ContactDate(param->dates + i));
			}
			for(int i = 0 ; i < param->emailCount ; ++ i){
				emails.Add(new ContactEmail(param->emails + i));
			}
			for(int i = 0 ; i < param->imCount ; ++ i){
				ims.Add(new ContactIM(param->ims + i));
			}
			for(int i = 0 ; i < param->phoneNumberCount ; ++ i){
				phoneNumbers.Add(new ContactPhoneNumber(param->phoneNumbers + i));
			}
			for(int i = 0 ; i < param->relatedNameCount ; ++ i){
				relatedNames.Add(new ContactRelatedName(param->relatedNames + i));
			}
			for(int i = 0 ; i < param->urlCount ; ++ i){
				urls.Add(new ContactUrl(param->urls + i));
			}

			// Kept so the record can be handed to AddContact.
			data = param;

			return true;
		}
	}
}
