using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;

// the clocks of a seat: the time left for the turn, then for the game
public class RoundTimer : MonoBehaviour {

	public Text tTurn;
	public Text tGame;
	[HideInInspector]
	public bool newGame;			// the game clock starts again at the next turn

	private bool running;
	private float turnTime;
	private float gameTime;

	public void StartTimer (float turnSeconds, float gameSeconds) {
		turnTime = turnSeconds;
		if (newGame) {
			gameTime = gameSeconds;
			newGame = false;
		}
		running = true;
		Show();
	}

	// the clocks as another player's client counts them
	public void SetTimer (LGMPlace place, bool active) {
		turnTime = place.m_currentTurnTime;
		gameTime = place.m_currentGameTime;
		newGame = false;
		running = active;
		Show();
	}

	public void StopTimer () {
		running = false;
	}

	void Update () {
		if (!running) return;
		if (turnTime > 0) {
			turnTime = Mathf.Max(turnTime - Time.deltaTime, 0f);
		} else {
			gameTime = Mathf.Max(gameTime - Time.deltaTime, 0f);
		}
		Show();
	}

	void Show () {
		tTurn.text = Mathf.Ceil(turnTime).ToString();
		tGame.text = Mathf.Ceil(gameTime).ToString();
	}
}
