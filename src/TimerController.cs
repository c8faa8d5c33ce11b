/*
 * Counts down the current player's turn on that player's text field each frame and holds at 0. It
 * shows whole seconds rounded up, so 29.2 s left shows 30. It does nothing before the first
 * StartTimer or once the game has ended. StartTimer clears the previous player's field and
 * disables the next button.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerController : MonoBehaviour {

	public static TimerController instance;
	public Button playerButtonNext;
	public Text[] tTimers;
	public float turnTime = 30f;

	private int player = -1;
	private float timeLeft;

	void Awake () {
		instance = this;
	}

	public void StartTimer (int player) {
		if (this.player >= 0) {
			tTimers[this.player].text = string.Empty;
		}
		this.player = player;
		timeLeft = turnTime;
		playerButtonNext.interactable = false;
	}

	void Update () {
		if (player < 0 || GUIController.endGame) return;
		timeLeft = Mathf.Max(timeLeft - Time.deltaTime, 0f);
		tTimers[player].text = Mathf.Ceil(timeLeft).ToString();
	}
}
