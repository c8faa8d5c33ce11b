/*
 * Hands out bot names, with icons, from fixed lists, so that no name repeats between one call with
 * first set and the next.
 */
using System.Collections.Generic;
using UnityEngine;

public class BotNames : MonoBehaviour {

	public static BotNames instance;
	public string[] names = { "Алексей", "Марина", "Дмитрий", "Ольга", "Сергей", "Наталья", "Иван", "Елена" };
	public Sprite[] icons = new Sprite[0];

	private List<int> used = new List<int>();

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// A drawn index already in used is drawn again. The icon index wraps, so name 6 with 4 icons
	/// gets icons[2]. With no icons, icon is left as passed.
	/// </summary>
	public void GetRandomName (ref string name, ref Sprite icon, bool first) {
		if (first) {
			used.Clear();
		}
		int i = Random.Range(0, names.Length);
		while (used.Contains(i)) {
			i = Random.Range(0, names.Length);
		}
		used.Add(i);
		name = names[i];
		if (icons.Length > 0) {
			icon = icons[i % icons.Length];
		}
	}
}
