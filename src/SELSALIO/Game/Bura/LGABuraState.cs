namespace SELSALIO.Game.Bura
{
	// LGABura.m_state
	public enum LGABuraState
	{
		LGABuraStateNone = 0,
		LGABuraStateBidding = 2,// dealt, the round runs
		LGABuraStateNextRoundBegun = 4,// the round is over
		LGABuraStateFinished = 5// the game is over
	}

	// LGGameBase.m_joinType
	public enum LGAJoinType
	{
		LGAJoinTypeNone = 0,
		LGAJoinTypeOption = 1// a player
	}
}
