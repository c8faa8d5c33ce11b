/*
 * Holds one tournament entry: its id, status code and ticket price, plus texts for count, date and
 * time. A click moves the shared highlight onto this entry and asks RVTournament for the entry's
 * details. The date field doubles as a coloured status, and restore puts the price back there.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentTable : MonoBehaviour
{
	public Text tCount;
	public Text tDate;
	public Text tTime;

	[HideInInspector]
	public string id;
	[HideInInspector]
	public string tournamentPoints;

	private GameObject highlight;
	private string idStatus;

	public void Init(string id, GameObject highlight, string idStatus, string points, bool notAvailable)
	{
		this.id = id;
		this.highlight = highlight;
		this.idStatus = idStatus;
		tournamentPoints = points;

		GetComponent<Button>().interactable = !notAvailable;
	}

	public void update(string count, string date, string timeText)
	{
		tCount.text = count;
		tDate.text = date;
		tTime.text = timeText;
	}

	//статус вместо цены билета ("Участвую")
	public void update(string status)
	{
		string color = idStatus == "2" ? "#17C600FF" : "#FFE200FF";
		tDate.text = "<color=" + color + ">" + status + "</color>";
	}

	public void updatePlayers(string count)
	{
		tCount.text = count;
	}

	//снова цена билета
	public void restore()
	{
		// The price goes through the status overload, so it gets the same colour markup.
		update(tournamentPoints);
	}

	public void Select()
	{
		highlight.transform.position = transform.position;
	}

	public void ButtonClick()
	{
		Select();
		RVTournament.instance.GetTableInfo(id);
	}
}
