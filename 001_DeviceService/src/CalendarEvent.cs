/*
 * Copies the five text fields of a native event, decoding each as UTF-8 and using an empty string
 * for a null pointer, and keeps the event pointer in data.
 */
using System;

namespace DeviceService{
	public unsafe class CalendarEvent
	{
		public String startDate;
		public String endDate;
		public String summary;
		public String location;
		public String description;
		public ZpEvent* data;

		public CalendarEvent(ZpEvent* param)
		{
			Parse(param);
		}

		/// <summary>
		/// data is left unchanged here; Parse sets it after the strings are read.
		/// </summary>
		public void Clear(){
			startDate = "";
			endDate = "";
			summary = "";
			location = "";
			description = "";
		}

		/// <summary>
		/// All five strings must match exactly. data is not compared, so events from different
		/// native records can be equal.
		/// </summary>
		public Boolean op_Equality(CalendarEvent param){
			if(param.startDate == this.startDate
				&& param.endDate == this.endDate
				&& param.summary == this.summary 
				&& param.location == this.location 
				&& param.description == this.description)
			{
				return true;
			}
			return false;
		}

		public Boolean Parse(ZpEvent* param){
		
			Clear();

			startDate = (param->startDate == null ? "" : Module1.FromUtf8ToString(param->startDate));

			endDate = (param->endDate == null ? "" : Module1.FromUtf8ToString(param->endDate));

			summary = (param->summary == null ? "" : Module1.FromUtf8ToString(param->summary));

			location = (param->location == null ? "" : Module1.FromUtf8ToString(param->location));

			description = (param->description == null ? "" : Module1.FromUtf8ToString(param->description));

			data = param;

			return true;
		}
	}
}
