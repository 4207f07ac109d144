/*
 * Copies a native calendar's title, read-only value and event count, and builds one CalendarEvent
 * for each event the record points to.
 */
using System;
using System.Collections.Generic;

namespace DeviceService{
	public unsafe class Calendar
	{
		public String title;
		public Int32 readOnly;
		public Int32 eventNum;
		public List<CalendarEvent> calendarEvents;

		public Calendar(ZpCalendark* param)
		{
			calendarEvents = new List<CalendarEvent>();
			Parse(param);
		}

		public void Clear(){
			title = "";
			readOnly = 0;
			eventNum = 0;
			calendarEvents.Clear();
		}

		/// <summary>
		/// Events themselves are not compared; two calendars match on title, read-only value and
		/// event count alone.
		/// </summary>
		public Boolean op_Equality(Calendar param){
			if(param.title == this.title
				&& param.readOnly == this.readOnly
				&& param.eventNum == this.eventNum){
				return true;
			}
			return false;
		}

		public Boolean Parse(ZpCalendark* param){
		
			Clear();

			title = (param->title == null ? "" : Module1.FromAnsiToString(param->title));

			readOnly = param->readOnly;

			eventNum = param->eventCount;

			if(param->eventCount > 0){
				// The pointer stored at byte offset 16 of the record leads to eventCount
				// consecutive ZpEvent structs, indexed from that base.
				ZpEvent** temp = (ZpEvent**)(((byte*)param) + 16);
				for(int i = 0 ; i < param->eventCount ; ++ i){
					calendarEvents.Add(new CalendarEvent(((ZpEvent*)(*temp)) + i));
				}
			}

			return true;
		}
	}
}
