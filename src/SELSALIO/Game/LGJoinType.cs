namespace SELSALIO.Game
{
	// how the user is at the table (LGGameBase.m_joinType)
	public class LGJoinType
	{
		public const int PLAYER = 1;
	}
}
