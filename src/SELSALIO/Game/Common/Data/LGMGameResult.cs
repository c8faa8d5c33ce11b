/*
 * Records one game's outcome per player in five parallel ArrayLists that add fills together, so
 * the same index i in each list refers to the same player, and count reads the user list. The
 * accessors index directly, so an index outside 0..count()-1 throws; cash and the two rate readers
 * unbox the stored int.
 */
using UnityEngine;
using System.Collections;

using SELSALIO.Game.Common;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Data {
	public class LGMGameResult : LGMGameObject {
		public ArrayList m_users;
		public ArrayList m_cashes;
		public ArrayList m_ratesAfter;
		public ArrayList m_ratesBefore;
		public ArrayList m_results;
		public bool m_isIntermediate;

		public LGMGameResult() {
			m_users = new ArrayList();
			m_cashes = new ArrayList();
			m_ratesAfter = new ArrayList();
			m_ratesBefore = new ArrayList();
			m_results = new ArrayList();
		}

		public void add(LGMUser user, int cash, int rateAfter, int rateBefore, string result) {
			m_users.Add(user);
			m_cashes.Add(cash);
			m_ratesAfter.Add(rateAfter);
			m_ratesBefore.Add(rateBefore);
			m_results.Add(result);
		}

		public int count() { return m_users.Count; }
		public LGMUser user(int i) { return m_users[i] as LGMUser; }
		public int cash(int i) { return (int)m_cashes[i]; }
		public int rateBefore(int i) { return (int)m_ratesBefore[i]; }
		public int rateAfter(int i) { return (int)m_ratesAfter[i]; }
		public string result(int i) { return m_results[i] as string; }
	} // LGMGameResult

} // SELSALIO.Game.Common.Data
