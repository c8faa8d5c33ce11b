/*
 * Keeps the scores of the local game. Init runs on LocalGameController.InitAll while this is
 * enabled, and it zeroes the points and their texts and hides the end panel. SetPoints adds to a
 * player's score and ends the game once no card is left in the deck, the players' hands or the
 * table slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIController : MonoBehaviour {

	public static bool endGame;
	public Text[] tPoints;
	public GameObject endPanel;
	public Text tResult;
	[HideInInspector]
	public int[] points = new int[4];

	private void OnEnable () {
		LocalGameController.InitAll += Init;
	}

	private void OnDisable () {
		LocalGameController.InitAll -= Init;
	}

	private void Init () {
		points = new int[points.Length];
		for (int i = 0; i < tPoints.Length; i++) {
			tPoints[i].text = "0";
		}
		endPanel.SetActive(false);
	}

	public void SetPoints (int player, int value) {
		points[player] += value;
		tPoints[player].text = points[player].ToString();
		if (CardsInGame() == 0) {
			EndGame();
		}
	}

	// cards in the deck, in the hands and on the table
	private int CardsInGame () {
		LocalGameController gc = LocalGameController.instance;
		int count = gc.deck.transform.childCount + TouchControls.instance.targets.GetComponentsInChildren<GameCardController>().Length;
		for (int i = 0; i < gc.playerCount; i++) {
			count += gc.players.GetChild(i).childCount;
		}
		return count;
	}

	private void EndGame () {
		LocalGameController gc = LocalGameController.instance;
		endGame = true;
		gc.startGame = false;
		// The top score among the playing players decides, and a tie with it counts as a win for
		// playerNum.
		int max = 0;
		for (int i = 0; i < gc.playerCount; i++) {
			max = Mathf.Max(max, points[i]);
		}
		// A Russian system language picks the Russian text, and any other language picks English.
		string lang = "en";
		if (Application.systemLanguage == SystemLanguage.Russian)
			lang = "ru";
		tResult.text = GameLocalization.SwitchLang("Menu", points[gc.playerNum] == max ? "tWin" : "tLose", lang);
		endPanel.SetActive(true);
	}
}
