/*
 * Looks up short UI texts by table and key, in English or Russian.
 */
using System.Collections.Generic;

public static class GameLocalization {

	// key -> { en, ru }
	private static Dictionary<string, Dictionary<string, string[]>> tables = new Dictionary<string, Dictionary<string, string[]>> {
		{ "Menu", new Dictionary<string, string[]> {
			{ "tBura", new string[] { "Bura", "Бура" } },
			{ "tMoscow", new string[] { "Moscow", "Москва" } },
			{ "t4Ends", new string[] { "4 ends", "4 конца" } },
			{ "tYoung", new string[] { "Molodka", "Молодка" } },
			{ "tMax", new string[] { "Max", "Макс" } },
			{ "tWin", new string[] { "You won", "Вы выиграли" } },
			{ "tLose", new string[] { "You lost", "Вы проиграли" } }
		} }
	};

	/// <summary>
	/// An unknown key returns the key itself, and an unknown table makes the dictionary indexer
	/// throw. Any lang other than "ru" gives English.
	/// </summary>
	public static string SwitchLang (string table, string key, string lang) {
		string[] texts;
		if (!tables[table].TryGetValue(key, out texts)) {
			return key;
		}
		return lang == "ru" ? texts[1] : texts[0];
	}
}
