/*
 * Runs a timed, seat-by-seat decision round over an ordered list of player seats. A vote call
 * fills the seat queue and schedules the "voting_timeout" event, whose handler is registered in
 * the constructor. Each timeout removes the front seat. When this object's own seat reaches the
 * front, the reaction callback runs and the round closes; the round also closes once the queue
 * empties. Both closeVoting and destroy drop the handler registration and the pending schedule.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game {
    public class LGGameCommandChain : LGObject {
        public string subject;
        public LGCallback reaction;
        /// <summary>
        /// 当前玩家的位置
        /// </summary>
        private int place;
        /// <summary>
        /// 走个流程需要决策的玩家顺序
        /// </summary>
        private List<int> m_responsibles;

        /// <summary>
        /// pid is the seat that onTimeout compares against the front of the queue.
        /// </summary>
        public LGGameCommandChain(int pid) {
            place = pid;
            LGApplication.app().manager().eventSign(this, "voting_timeout", onTimeout);
        }

        /// <summary>
        /// 请求当前玩家对指定主题进行表态
        /// </summary>
        public void vote() {
            logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> subject = " + subject);
            // Fixed order of seats 0 through 6; voteWithResponsibles takes a caller-given order
            // instead.
            m_responsibles = new List<int>() { 0, 1, 2, 3, 4, 5, 6 };
            eventSchedule("voting_timeout", m_responsibles.Count, 2000, 0, this);
        }

        public void voteWithResponsibles(List<int> responsibles) {
            logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> subject = " + subject);
            // Copied so that the removals in onTimeout leave the caller's list untouched.
            m_responsibles = new List<int>(responsibles);
            eventSchedule("voting_timeout", responsibles.Count, 2000, 0, this);
        }

        /// <summary>
        /// 关闭投票
        /// </summary>
        public void closeVoting() {
            logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> subject = " + subject);
            subject = string.Empty;
            LGApplication.app().manager().eventUnsignAll(this);
            var unscheduled = LGApplication.app().manager().eventUnschedule("voting_timeout");
            logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> eventUnschedule = " + (unscheduled ? "YES" : "NO"));
        }

        public void destroy() {
            logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> subject = " + subject);
            LGApplication.app().manager().eventUnsignAll(this);
            var unscheduled = LGApplication.app().manager().eventUnschedule("voting_timeout");
            logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> eventUnschedule = " + (unscheduled ? "YES" : "NO"));
            subject = string.Empty;
            reaction = null;
            m_responsibles = null;
        }

        /// <summary>
        /// Example: queue [3,5,1] with place 5. The first timeout removes 3, which leaves 5 at the
        /// front, so the reaction runs and voting closes. With place 4, three timeouts drain the
        /// queue, and the third one closes voting at the final check.
        /// </summary>
        private void onTimeout(LGEvent data) {
            if (m_responsibles.Count == 0) {
                closeVoting();
                logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> Voting timeout, return!");
                return;
            }
            //请执行最前面的responsible的操作
            logMsg("<color=green><b>" + MethodInfo.GetCurrentMethod().Name + "</b></color> Voting timeout, player " + m_responsibles[0] + " must vote!");
            m_responsibles.RemoveAt(0);
            // Checked after the removal, so the reaction fires as soon as this seat becomes the
            // front.
            if (m_responsibles.Count > 0 && m_responsibles[0] == place) {
                //这是自己的最后一次机会
                reaction.execute();
                closeVoting();
            }
            if (m_responsibles.Count == 0) {
                closeVoting();
            }
        }
    }
}
