/*
 * Shows a user on a text field: first the uid string, then the nickname once the user's minimal
 * data is valid, which is requested if missing. Later updates replace the text only when the event
 * carries no error, and OnDestroy removes the subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

public class TournamentPlayer : MonoBehaviour
{
	public Text userName;
	protected LGMUser m_user;

	public void Init(string uid)
	{
		m_user = LGApplication.app().storage().user(LGCommon.stringToInt(uid));
		userName.text = uid;
		LGApplication.app().manager().eventSign(this, m_user.eventMinimal, onUpdate);
		if (m_user.isValid(LGMUser.dataMinimal))
		{
			userName.text = m_user.m_nick;
		}
		else
		{
			m_user.queryMinimal();
		}
	}

	private void onUpdate(LGEvent e)
	{
		if (e.m_error == 0)
		{
			userName.text = m_user.m_nick;
		}
	}

	void OnDestroy()
	{
		LGApplication.app().manager().eventUnsignAll(this);
	}
}
