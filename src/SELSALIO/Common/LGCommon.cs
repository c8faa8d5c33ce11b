/*
 * Static helpers: milliseconds since 1970 UTC, parsing extensions that return 0 or false for bad
 * input, list joins and splits, UTF-8 conversions, random words, game-handle ids, and display
 * formats for money, time and localized profile names.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

namespace SELSALIO.Common
{
	public static class LGCommon
	{
		private static readonly DateTime m_epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		private static readonly Random m_random = new Random();
		private const string m_letters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

		// milliseconds
		public static long now()
		{
			return (long)(DateTime.UtcNow - m_epoch).TotalMilliseconds;
		}

		public static int stringToInt(this string s)
		{
			int result;
			// Parsed with the invariant culture; null, "12abc" or a value out of range give 0.
			return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
		}

		public static long stringToLong(this string s)
		{
			long result;
			return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
		}

		public static double stringToDouble(this string s)
		{
			double result;
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
		}

		public static bool stringToBool(this string s)
		{
			return s == "1" || s == "true" || s == "yes";
		}

		public static string[] stringToArray(string s, string separator)
		{
			// Null gives an empty array, but "" gives one empty element.
			return s == null ? new string[0] : s.Split(new string[] { separator }, StringSplitOptions.None);
		}

		public static string arrayToString(IList a, string separator)
		{
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < a.Count; i++)
			{
				if (i > 0)
				{
					result.Append(separator);
				}
				result.Append(a[i]);
			}
			return result.ToString();
		}

		public static byte[] stringToBytes(string s)
		{
			return Encoding.UTF8.GetBytes(s);
		}

		public static string bytesToString(byte[] data)
		{
			return Encoding.UTF8.GetString(data);
		}

		public static string bytesToString(byte[] data, int length)
		{
			// length is capped at the array size: 10 with a 4-byte array decodes 4 bytes.
			return Encoding.UTF8.GetString(data, 0, Math.Min(length, data.Length));
		}

		public static string getRndWord(int length)
		{
			char[] word = new char[length];
			for (int i = 0; i < length; i++)
			{
				// The index runs 0..61 with both ends reachable, since getRnd includes max.
				word[i] = m_letters[getRnd(0, m_letters.Length - 1)];
			}
			return new string(word);
		}

		// both bounds included
		public static int getRnd(int min, int max)
		{
			// Locked because System.Random must not be used from several threads at once.
			lock (m_random)
			{
				// Next excludes its upper bound, hence the +1: getRnd(1, 6) returns 1 to 6.
				return m_random.Next(min, max + 1);
			}
		}

		public static int gameId(string handle)
		{
			switch (handle)
			{
				case "bura":
				case "bkozel2":
					// Both handles share one id; any other handle gives 0, which isGameSupported
					// rejects.
					return 80;
				default:
					return 0;
			}
		}

		public static bool isGameSupported(int gameId)
		{
			return gameId == 80;
		}

		public static string moneyFormatted(int money)
		{
			NumberFormatInfo format = new NumberFormatInfo();
			format.NumberGroupSeparator = " ";
			// Space as the group separator: 1234567 gives "1 234 567".
			return money.ToString("#,0", format);
		}

		// seconds
		public static string timeFormatted(int time)
		{
			// 125 gives "2:05"; minutes do not wrap into hours, so 3700 gives "61:40".
			return (time / 60) + ":" + (time % 60).ToString("00");
		}

		// names of a profile's ids, from the localizator ("gender.g1", "country.c7", "language.l2")
		public static string genderById(string id)
		{
			return LGApplication.app().localizator().text("gender.g" + id);
		}

		public static string countryById(string id)
		{
			return LGApplication.app().localizator().text("country.c" + id);
		}

		public static string languageById(string id)
		{
			return LGApplication.app().localizator().text("language.l" + id);
		}

		// month 1..12
		public static string MonthById(string id)
		{
			// The invariant month name is the second argument, "3" giving "March"; id must parse
			// to 1..12, since GetMonthName throws outside that range.
			return LGApplication.app().localizator().text("month.m" + id, CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(stringToInt(id)));
		}
	}
}
