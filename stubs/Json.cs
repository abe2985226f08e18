// Stand-in for Prime31's JSON reader and writer (P31RestKit.Json), handing on to Newtonsoft.Json:
// objects decode to Hashtable, arrays to ArrayList.
using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace P31RestKit
{
	public static class Json
	{
		public static object jsonDecode(string json)
		{
			try
			{
				return Plain(JToken.Load(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Plain(JToken token)
		{
			if (token is JObject)
			{
				Hashtable table = new Hashtable();
				foreach (JProperty p in ((JObject)token).Properties())
					table[p.Name] = Plain(p.Value);
				return table;
			}
			if (token is JArray)
				return new ArrayList(token.Select(Plain).ToList());
			return ((JValue)token).Value;
		}

		public static string jsonEncode(object value)
		{
			return JsonConvert.SerializeObject(value, Formatting.None);
		}
	}
}
