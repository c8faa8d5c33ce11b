using UnityEngine;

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

	public static bool offline = false;

	public RVBank bank;
}
