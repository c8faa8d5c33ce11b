using UnityEngine;

public class TournamentPlayerOrder : TournamentPlayer
{
	public GameObject ready;
	public GameObject loader;

	//игрок стола турнира, ждём его согласия
	public new void Init(string uid)
	{
		ready.SetActive(false);
		loader.SetActive(true);
		base.Init(uid);
	}
}
