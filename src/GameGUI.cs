using UnityEngine;
using SELSALIO.Models;

public class GameGUI : MonoBehaviour
{
	public static GameGUI instance;

	public GameObject connectionLost;

	void Awake()
	{
		instance = this;
	}

	public void ConnectionLost()
	{
		Debug.Log("Connection lost");
		if (connectionLost != null)
		{
			connectionLost.SetActive(true);
		}
	}

	public UnityEngine.UI.Text tickets;
	public ParticleSystem ticketsAnim;
	public enum Mode
	{
		EASY,
		HARD
	}

	public static bool localGame;
	public Mode currentMode;

	// the game against bots, in the mode of the menu's button (0 EASY, 1 HARD)
	public void ButtonLocalGame(int mode)
	{
		localGame = true;
		currentMode = (Mode)mode;
	}

	public RVBank bank;

	// the bank screen over the lobby
	public void ButtonBank()
	{
		bank.gameObject.SetActive(true);
	}

	public void ButtonLobbyBack()
	{
		bank.gameObject.SetActive(false);
	}

	public static bool offline = false;

	public static bool isTournament;

	public LGTournament tournament;

	// the tournament seats the user at its table ("/handle/room/table"): the game is entered as from the lobby
	public void location(string path)
	{
		new LGSGame();
		LGSGame.table = new LGMTable(path);
	}
}
