using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Session;
using SELSALIO.Storage;

namespace SELSALIO {
namespace Models {

	/// <summary>
	/// Per-game win, draw and loss counters and the current rating for a user, updated one game
	/// result at a time from server data.
	/// </summary>
	public class LGMUserStat : LGMObject {
		public int m_gameId;
		public int m_rate;
		public int m_win;
		public int m_draw;
		public int m_lose;

		public static int resultWin  = 1;
		public static int resultDraw = 2;
		public static int resultLose = 3;

		protected LGMUserStat(int gameId) {
			m_gameId = gameId;
			m_rate = 0;
			m_win  = 0;
			m_draw = 0;
			m_lose = 0;
		}

		public static LGMUserStat lgStat() {
			return new LGMUserStat(0);
		}

		public static LGMUserStat lgStat(int gameId) {
			return new LGMUserStat(gameId);
		}

		public void update(LGData data) {
			if (!data.isAttr("game_id")) {
				return;
			}

			int gameId = data.attrInt("game_id");
			// Data is ignored when game_id is below 1, or when it differs from this stat's game
			// while both ids are positive. A stat with m_gameId 0, such as one from lgStat(),
			// accepts any game.
			if ((m_gameId > 0 && gameId > 0 && m_gameId != gameId) || gameId < 1) {
				return;
			}

			// A result other than 1, 2 or 3 changes no counter, but the rating is still replaced.
			int result = data.attrInt("result");
			if (result == resultWin) {
				m_win++;
			}
			else if (result == resultDraw) {
				m_draw++;
			}
			else if (result == resultLose) {
				m_lose++;
			}
			m_rate = data.attrInt("rating_user");
		}
	}

}

}
