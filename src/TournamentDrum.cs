/*
 * Pages through the tournament list. Each button shows or hides its own arrow by the result of the
 * page call.
 */
using UnityEngine;

public class TournamentDrum : MonoBehaviour
{
	public GameObject upArrow;
	public GameObject downArrow;

	public void ShowUpArrow(bool state)
	{
		upArrow.SetActive(state);
	}

	public void ShowDownArrow(bool state)
	{
		downArrow.SetActive(state);
	}

	//следующая страница турниров
	public void ButtonUp()
	{
		ShowUpArrow(RVTournament.instance.NextPage());
	}

	//предыдущая страница турниров
	public void ButtonDown()
	{
		ShowDownArrow(RVTournament.instance.PrevPage());
	}
}
