/*
 * Holds one log entry: an identifier lowercased on construction, its value and its local creation
 * time.
 */
using System;

namespace Quaneren.Plotting.UI
{
	class Message
	{
		public Message(string id, string value)
		{
			ID = id.ToLower();
			Value = value;
			TimeStamp = DateTime.Now;
		}

		public string ID { get; private set; }
		public string Value { get; private set; }
		public DateTime TimeStamp { get; private set; }
	}
}
