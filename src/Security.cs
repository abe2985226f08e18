/*
 * Helpers for loosely typed values, an MD5 hex digest and the running match score. The get helpers
 * turn decoded values into strings, numbers, bools and lists, falling back to defaults for null
 * and unparsable strings. getInt builds on getFloat, and getBool builds on getString.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace L77Unity
{
	public static class Security
	{
		// The player's score in the running match.
		private static int score = 0;

		/// <summary>
		/// Returns the lowercase hex of the hash of the UTF-8 bytes, two characters per byte, 32 in
		/// all.
		/// </summary>
		public static string Md5Sum(string text)
		{
			byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder hex = new StringBuilder();
			foreach(byte b in hash)
				hex.Append(b.ToString("x2"));
			return hex.ToString();
		}

		public static string getString(object value)
		{
			if(value == null)
				return string.Empty;
			// Bools become lowercase "true" or "false", which is what getBool compares against.
			if(value is bool)
				return (bool)value ? "true" : "false";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static int getInt(object value)
		{
			// Truncates toward zero, so "3.7" gives 3 and "-3.7" gives -3. Unparsable text gives
			// 0.
			return (int)getFloat(value);
		}

		public static float getFloat(object value)
		{
			float result;
			// Strings parse with invariant culture, so "2.5" gives 2.5 and "abc" gives 0.
			if(value is string)
				return float.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
			// null and objects that are not IConvertible give 0.
			return value is IConvertible ? Convert.ToSingle(value, CultureInfo.InvariantCulture) : 0;
		}

		public static bool getBool(object value)
		{
			string text = getString(value);
			// "true", "1" and the bool true count as true; "1.0" and "True" do not.
			return text == "true" || text == "1";
		}

		public static ArrayList getArray(object value)
		{
			// An ArrayList is returned as is, not copied. Any other single value is wrapped in a
			// one-item list, and null gives an empty list.
			if(value is ArrayList)
				return (ArrayList)value;
			ArrayList list = new ArrayList();
			if(value != null)
				list.Add(value);
			return list;
		}

		public static int getScore()
		{
			return score;
		}

		public static void setScore(int newScore)
		{
			score = newScore;
		}
	}
}
