/*
 * Gathers calendars from a native list, keeps a second flat list of all their events, and
 * subtracts one set from another on both lists.
 */
using System;
using System.Collections.Generic;

namespace DeviceService{
	public unsafe class CalendarsData
	{
		public List<Calendar> calendars;
		public List<CalendarEvent> events;

		public CalendarsData()
		{
			calendars = new List<Calendar>();
			events = new List<CalendarEvent>();
		}

		/// <summary>
		/// Clears the calendars and their flattened events.
		/// </summary>
		public void Clear(){
			calendars.Clear();
			events.Clear();
		}
		/// <summary>
		/// Calendars and events are filtered separately: an event is kept only if no event anywhere
		/// in param equals it, whichever calendar holds it. An empty calendar list returns an empty
		/// result even when events is not empty.
		/// </summary>
		public CalendarsData op_Subtraction(CalendarsData param){
			if(calendars.Count == 0){
				return new CalendarsData();
			}
			CalendarsData result = new CalendarsData();
			foreach(Calendar c in this.calendars){
				if(!param.Contains(c)){
					result.calendars.Add(c);
				}
			}

			foreach(CalendarEvent calendarEvent in this.events){
				if(!param.Contains(calendarEvent)){
					result.events.Add(calendarEvent);
				}
			}

			return result;
		}
		public void Add(CalendarEvent param){
			this.events.Add(param);
		}
		/// <summary>
		/// Adding a calendar here does not add its events to events.
		/// </summary>
		public void Add(Calendar param){
			this.calendars.Add(param);
		}
		
		public Boolean Contains(CalendarEvent param){
			foreach(CalendarEvent c in events){
				if(param.op_Equality(c))
				{
					return true;
				}
			}
			return false; 
		}
		public Boolean Contains(Calendar param){
			foreach(Calendar c in calendars){
				if(param.op_Equality(c))
				{
					return true;
				}
			}
			return false; 
		}
		public Boolean Parse(Calendarks* param){
			if(param->count > 0){
				// The pointer at byte offset 4 of the header leads to count consecutive
				// ZpCalendark records.
				ZpCalendark** temp = (ZpCalendark**)(((byte*)param) + 4);
				for(int i = 0 ; i < param->count ; ++ i){
					calendars.Add(new Calendar(((ZpCalendark*)(*temp)) + i));
				}
			}

			foreach(Calendar c in calendars){
				foreach(CalendarEvent cc in c.calendarEvents){
					events.Add(cc);
				}
			}
			return true;
		}
	}
}
