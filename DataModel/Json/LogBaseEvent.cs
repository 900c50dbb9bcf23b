/*
 * A base event whose timestamp and type serialize first because of Order = int.MinValue.
 */
using System;
using DataModel.Glog;
using Newtonsoft.Json;

namespace DataModel.Json
{
	public class LogBaseEvent
	{
		[JsonProperty(Order = int.MinValue)]
		public DateTime timeStamp { get; set; }

		[JsonProperty(Order = int.MinValue)]
		public EventType type { get; set; }
	}
}
