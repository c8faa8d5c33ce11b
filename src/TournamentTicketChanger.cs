using UnityEngine;
using UnityEngine.UI;

public class TournamentTicketChanger : MonoBehaviour
{
	//0 - купить билет, 1 - ждём ответа, 2 - уже участвует, 3 - не хватает очков, 4 - ошибка
	public GameObject[] modes;
	public Text tPoints;
	public Text tName;

	public void SetMode(int mode)
	{
		for(int i = 0; i < modes.Length; i++)
		{
			modes[i].SetActive(i == mode);
		}
	}

	public void SetInfo(string points, string name)
	{
		tPoints.text = points;
		tName.text = name;
	}
}
