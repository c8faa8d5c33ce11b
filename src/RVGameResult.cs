/*
 * Decides which end-of-game buttons to show. On every update all six buttons are hidden first,
 * then a set is chosen from three facts: whether the convention's balance check fails,
 * GameRevolver's join type, and how many players or occupied seats the table has compared with the
 * game's place count.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common;
using SELSALIO.Game.Bura;
using SELSALIO.Game.Common.Convention;
using static LGSGame;

public class RVGameResult : MonoBehaviour {

    public GameObject bExit;
    public GameObject bClose;
    public GameObject bAgain;
    public GameObject bJoin;
    public GameObject bWatch;
    public GameObject bBank;

	protected bool m_notEnoughMoney;
	
	void Start () {
	    GameRevolver.instance.result = this;
	}

    void OnEnable()
    {
        update(false);
    }

    /// <summary>
    /// Three cases. Not enough balance shows the bank button plus exit (join type 1) or close. Join
    /// type 1 with a full table shows exit and again when a rematch was offered, otherwise close.
    /// Any other join type shows close, plus join when an occupied count differs from the place
    /// count.
    /// </summary>
    public void update(bool offered)
	{	
		DisableButtons();

		m_notEnoughMoney = !GameRevolver.instance.m_model.m_convention.checkBalance();

		if (m_notEnoughMoney)
        {
			if (GameRevolver.instance.m_adapterHelper.m_joinType == 1)
			{
                bBank.SetActive(true);
                bExit.SetActive(true);
			}
			else 
			{
                bClose.SetActive(true);
                bBank.SetActive(true);
            }
		}
		else if (GameRevolver.instance.m_adapterHelper.m_joinType == 1)
		{
			// With join type 1 a rematch is offered only when every place has a player. For
			// example, 2 players at a 2-place game with offered set to true shows exit and again.
			if (LGSGame.table.m_players.Count == GameRevolver.instance.m_model.placeCount())
			{
				if (offered)
				{
                    bExit.SetActive(true);
                    bAgain.SetActive(true);
                }
                else
                {
                    bClose.SetActive(true);
                }
            }
			else
			{
                bClose.SetActive(true);
            }
		}
		else
		{
            bClose.SetActive(true);

            if (LGSGame.table.m_placeOccupied != GameRevolver.instance.m_model.placeCount())
			{
                bJoin.SetActive(true);
            }
		}
    }

    /// <summary>
    /// bWatch is hidden here but never shown by update.
    /// </summary>
    void DisableButtons()
    {
        bExit.SetActive(false);
        bClose.SetActive(false);
        bAgain.SetActive(false);
        bJoin.SetActive(false);
        bWatch.SetActive(false);
        bBank.SetActive(false);
    }
}
