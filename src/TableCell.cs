/*
 * Fills one row of a results table. The players column shows each user's nickname, or the numeric
 * id until that user's minimal data is valid. Init subscribes to every listed user's update event
 * and requests any missing data. Each update redraws the whole column, and OnDestroy drops the
 * subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

public class TableCell : MonoBehaviour
{
	public GameObject background;
	public Text tPlace;
	public Text tPlayers;
	public Text tPoints;
	public Text tReward;

	private LGMUser[] users;

	//строка таблицы результатов: место, игроки (ники через запятую), очки, награда
	public void Init(int row, int place, string uids, string points, string rewards)
	{
		// Rows 0, 2, 4 and so on show the background, and odd rows hide it.
		background.SetActive(row % 2 == 0);
		tPlace.text = place.ToString();
		tPoints.text = points;
		tReward.text = rewards;

		string[] ids = uids.Split(',');
		users = new LGMUser[ids.Length];
		for(int i = 0; i < ids.Length; i++)
		{
			users[i] = LGApplication.app().storage().user(LGCommon.stringToInt(ids[i]));
			LGApplication.app().manager().eventSign(this, users[i].eventMinimal, onUpdate);
			if (!users[i].isValid(LGMUser.dataMinimal))
			{
				users[i].queryMinimal();
			}
		}
		showPlayers();
	}

	private void onUpdate(LGEvent e)
	{
		showPlayers();
	}

	private void showPlayers()
	{
		string text = string.Empty;
		foreach(LGMUser u in users)
		{
			if (text.Length > 0)
				text += ", ";
			text += u.isValid(LGMUser.dataMinimal) ? u.m_nick : u.m_id.ToString();
		}
		tPlayers.text = text;
	}

	void OnDestroy()
	{
		LGApplication.app().manager().eventUnsignAll(this);
	}
}
