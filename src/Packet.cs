/*
 * Builds a message as a key-value map that holds its type under the key "t", then encodes the map
 * as JSON.
 */
using System.Collections.Generic;
using P31RestKit;

namespace L77Unity
{
	public class Packet
	{
		private Dictionary<string, object> data = new Dictionary<string, object>();

		public Packet(string type)
		{
			data["t"] = type;
		}

		public void Set(string key, object value)
		{
			// Overwrites any earlier value for the key; setting "t" replaces the type.
			data[key] = value;
		}

		public string ToJson()
		{
			return Json.jsonEncode(data);
		}
	}
}
