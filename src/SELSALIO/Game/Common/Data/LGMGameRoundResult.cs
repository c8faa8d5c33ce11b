/*
 * Records one round's outcome per player in five parallel ArrayLists: round score and result text,
 * plus running game score and result text. add appends to all five together, so index i matches
 * across them. Readers index directly, so i must lie in 0..count()-1; score readers unbox ints,
 * while user and text readers use as and yield null for any other stored type.
 */
using UnityEngine;
using System.Collections;

using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Data {
	public class LGMGameRoundResult : LGMGameObject {
		public ArrayList m_users;
		public ArrayList m_roundScores;
		public ArrayList m_roundResults;
		public ArrayList m_gameScores;
		public ArrayList m_gameResults;
		public bool m_isIntermediate;

		public LGMGameRoundResult() {
			m_users = new ArrayList();
			m_roundScores = new ArrayList();
			m_roundResults = new ArrayList();
			m_gameScores = new ArrayList();
			m_gameResults = new ArrayList();
		}

		public void add(LGMUser user, int roundscore, string roundresult, int gamescore, string gameresult) {
			m_users.Add(user);
			m_roundScores.Add(roundscore);
			m_roundResults.Add(roundresult);
			m_gameScores.Add(gamescore);
			m_gameResults.Add(gameresult);
		}

		public int count() { return m_users.Count; }
		public LGMUser user(int i) { return m_users[i] as LGMUser; }
		public int roundScore(int i) { return (int)m_roundScores[i]; }
		public string roundResult(int i) { return m_roundResults[i] as string; }
		public int gameScore(int i) { return (int)m_gameScores[i]; }
		public string gameResult(int i) { return m_gameResults[i] as string; }
	} // LGMGameRoundResult

} // SELSALIO.Game.Common.Data
