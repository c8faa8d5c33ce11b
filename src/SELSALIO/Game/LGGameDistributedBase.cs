/*
 * Sits between a game model (m_model) and the hosting root. Calls from root, such as received
 * messages, timers, voting and recovery events, go first to overridable hooks and then to the
 * model, while game-side requests are forwarded to root, with false or 0 returned when root is
 * null. Votings this client starts go through onSend* methods, which queue a subject/info pair in
 * m_votingsSent; the approval reply removes that pair, and a voting already active moves it to
 * m_votingsQueued for revote to re-send after the current voting closes or drops. Incoming voting
 * requests are answered by the onVerify* hooks, and a successful miss voting started here sets
 * m_misser, after which those requests get no answer. Recovery data reaches root only once
 * m_recovered is set, at game begin or when loaded data matches the last saved state, and round or
 * game end is sent directly or through an LGGameCommandChain vote depending on onIsResponsible.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;
using System.Collections.Generic;
using System.Reflection;

namespace SELSALIO.Game
{
    /// <summary>
    /// A subclass supplies onReceive and overrides the virtual hooks; the two explicit interface
    /// regions at the end forward each interface member to the member of the same name.
    /// </summary>
    public abstract class LGGameDistributedBase : LGGameBase, ILGGameDistributed1, ILGGameDistributed2
    {
        /// <summary>
        /// Set by rootVotingClose when a miss voting this client started succeeds; while true, the
        /// request handlers from rootVotingMiss to rootVotingRoundEnd return before answering.
        /// gameIsMiss exposes it and rootGameBegin clears it.
        /// </summary>
        protected bool m_misser = false;
        /// <summary>
        /// Votings refused because another voting was already active, stored as consecutive pairs
        /// of subject string and info (place id or null); revote takes one pair at a time.
        /// </summary>
        protected Queue<object> m_votingsQueued = new Queue<object>();
        /// <summary>
        /// Votings sent to root and awaiting rootVotingRequestApproved, stored as subject/info
        /// pairs in send order; every reply dequeues exactly one pair, so items must always be
        /// added and removed two at a time.
        /// </summary>
        protected Queue<object> m_votingsSent = new Queue<object>();
        /// <summary>
        /// Created on player enter and destroyed on a successful leave; used when this client is
        /// not responsible for sending round or game end, and told to close its voting after each
        /// recovery save.
        /// </summary>
        protected LGGameCommandChain m_responsibles = null;
        /// <summary>
        /// Maps each model place to its user's id, or 0 for an empty place, as taken by
        /// updatePlacesUids; the results builders read ids from here rather than from the places.
        /// </summary>
        Dictionary<LGMGamePlace, int> m_placesUids = new Dictionary<LGMGamePlace, int>();
        /// <summary>
        /// Subject of the voting in progress, set when one is approved or requested and cleared to
        /// empty when it closes or drops; accept, decline and close callbacks report against it.
        /// </summary>
        string m_subject = string.Empty;
        /// <summary>
        /// True from approval of this client's own miss voting until that voting closes or drops; a
        /// successful close turns it into m_misser only while it is set.
        /// </summary>
        bool m_missTry = false;

        /// <summary>
        /// Cleared when table data carries recover data, until either the game begins or loaded
        /// recover data matches m_currentGameState; gameSaveRecoverData sends nothing to root while
        /// it is false.
        /// </summary>
        bool m_recovered = false;
        /// <summary>
        /// id attribute of the last recover data read from table data, reset to 0 at game begin; a
        /// save notice whose sid equals it is ignored.
        /// </summary>
        int m_recoverID = 0;
		/// <summary>
		/// Last state passed to gameSaveRecoverData, kept even when it is not sent, and compared
		/// with loaded recover data through onVerifyData.
		/// </summary>
		LGData m_currentGameState = null;

        /// <summary>
        /// Built by makeRoundResultsData and handed to the model's roundEnd when the next round is
        /// offered.
        /// </summary>
        LGMGameRoundResult m_roundResults = null;

        /// <summary>
        /// Subclass handling of a message from root; rootReceive calls it before the model's
        /// receive and ignores the returned context.
        /// </summary>
        protected abstract LGMGameContext onReceive(LGMError error, LGData data);

        /// <summary>
        /// Only the uid map is cleared; the voting queues and command chain are left as they are.
        /// </summary>
        protected override void onDestroy()
        {
            m_placesUids.Clear();
        }

        /// <summary>
        /// Builds a result node with one user child per model place, carrying id, game score and
        /// win. Every caller in this class passes false, so the factor is 1.0 and win stays as
        /// getWinForPlace returned it.
        /// </summary>
        LGData makeResultsData(bool commission)
        {
            LGData data = new LGData("result");
            foreach (var pd in m_model.m_places)
            {
                LGData place_data = new LGData("user");
                int uid = 0;
                // A place not in the map is written with id 0, the same as an empty place.
                if (m_placesUids.TryGetValue(pd, out uid) == false)
                {
                    place_data.attrAddInt("id", 0);
                }
                else
                {
                    place_data.attrAddInt("id", uid);
                }
                place_data.attrAddInt("score", pd.m_scoreGame);
                int win = m_model.getWinForPlace(pd);
                // With commission on, the factor is built from root.gameFee() as a percentage,
                // using 11 when the fee is zero or negative; root is only touched in that branch.
                win *= (int)(commission ? 1.0 - ((root.gameFee() > 0 ? root.gameFee() : 11) * 0.01) : 1.0);
                place_data.attrAddInt("win", win);
                data.nodeAdd(place_data);
            }
            return data;
        }

        /// <summary>
        /// Like makeResultsData but with per-round fields, and it also replaces m_roundResults,
        /// which is why rootVotingRoundEnd calls it and discards the returned node. The commission
        /// argument is not read.
        /// </summary>
        LGData makeRoundResultsData(bool commission)
        {
            LGData data = new LGData("result");
            m_roundResults = new LGMGameRoundResult();
            foreach (var pd in m_model.m_places)
            {
                LGData place_data = new LGData("user");
                int uid = 0;
                if (m_placesUids.TryGetValue(pd, out uid) == false)
                {
                    place_data.attrAddInt("id", 0);
                }
                else
                {
                    place_data.attrAddInt("id", uid);
                }
                // score is the round score and total the game score as stored: m_scoreGame 10 and
                // m_scoreRound 3 give score 3 and total 10, with win from getWinPointsForPlace.
                place_data.attrAddInt("score", pd.m_scoreRound);
                place_data.attrAddInt("total", pd.m_scoreGame);
                int win = m_model.getWinPointsForPlace(pd);
                place_data.attrAddInt("win", win);
                data.nodeAdd(place_data);
                // Only occupied places enter m_roundResults, whose total is the sum of both
                // scores, 10 + 3 = 13 in the example above.
                if (pd.m_user != null)
                {
                    m_roundResults.add(pd.m_user.m_user, pd.m_scoreRound, string.Empty, pd.m_scoreGame + pd.m_scoreRound, string.Empty);
                }
            }
            return data;
        }

        /// <summary>
        /// Re-sends the oldest queued voting by taking its subject and info, which must be
        /// consecutive in m_votingsQueued, and calling the matching onSend* method, which queues
        /// the pair in m_votingsSent again.
        /// </summary>
        void revote()
        {
            string subj = m_votingsQueued.Dequeue() as string;
            object infoObj = m_votingsQueued.Dequeue();
            // info is null for draw, round end and game end, so anything that is not a boxed int
            // becomes 0; onSendSurrender reads m_myPlace instead of info.
            int info = infoObj is int ? (int)infoObj : 0;
            // A subject matching none of these branches is dropped once dequeued.
            if (subj.Equals("miss"))
            {
                onSendMiss(info);
            }
            else if (subj.Equals("player_drop"))
            {
                onSendPlayerDrop(info);
            }
            else if (subj.Equals("place_drop"))
            {
                onSendPlaceDrop(info);
            }
            else if (subj.Equals("draw"))
            {
                onSendDraw();
            }
            else if (subj.Equals("surrender"))
            {
                onSendSurrender();
            }
            else if (subj.Equals("round_end"))
            {
                onSendRoundEnd();
            }
            else if (subj.Equals("game_end"))
            {
                onSendGameEnd();
            }
        }

        /// <summary>
        /// Rebuilds the map from scratch, leaving it empty when there is no model or place list;
        /// called after table data and at game begin.
        /// </summary>
        void updatePlacesUids()
        {
            m_placesUids.Clear();
            if (m_model == null) return;
            if (m_model.m_places == null) return;
            foreach (var p in m_model.m_places)
            {
                if (p.m_user == null)
                {
                    // Empty places still get an entry, with 0, so the results builders find them.
                    m_placesUids.Add(p, 0);
                    continue;
                }
                m_placesUids.Add(p, p.m_user.m_id);
            }
        }

        /// <summary>
        /// After base handling, recover data in a data node is loaded first into the subclass and
        /// then into the model, passing false as last argument where rootLoadRecoverData passes
        /// true.
        /// </summary>
        protected override void onAnalyseTableData(LGData data)
        {
            base.onAnalyseTableData(data);
            if (data.isNode("data"))
            {
                // Remembered so rootSaveRecoverData can ignore the save notice carrying this same
                // id.
                m_recoverID = data.node("data").attrInt("id");
                onLoadRecoverData(null, data.node("data"));
                m_model.loadRecoverData(null, data.node("data"), false);
                // Marks the state as unconfirmed, so gameSaveRecoverData stops sending until the
                // game begins or rootLoadRecoverData verifies data against a state saved after
                // this point.
                m_recovered = false;
                m_currentGameState = null;
            }
            // Runs whether or not recover data was present.
            updatePlacesUids();
		}

        /// <summary>
        /// Called by rootTurnTimeIsUpForPlace before the model is told; empty by default, as is the
        /// game-time hook below.
        /// </summary>
        protected virtual void onTurnTimeIsUpForPlace(LGMPlace place)
        {

        }

        protected virtual void onGameTimeIsUpForPlace(LGMPlace place)
        {

        }

        /// <summary>
        /// The voting callbacks below only log by default; the root voting handlers call them
        /// before notifying the model.
        /// </summary>
        protected virtual void onVotingStarted(string subject)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>" + " subject = " + subject);
        }

        protected virtual void onVotingAccept(string subject, LGMPlace place)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>" + " subject = " + subject + " place = " + place.m_id);
        }
        
        protected virtual void onVotingSuccessful(string subject)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>" + " subject = " + subject);
        }

        protected virtual void onVotingFailed(string subject)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>" + " subject = " + subject);
        }

        /// <summary>
        /// Compares the last saved state with loaded recover data in rootLoadRecoverData; returning
        /// true by default lets any loaded data restore m_recovered once a state has been saved.
        /// </summary>
        protected virtual bool onVerifyData(LGData newdata, LGData olddata)
        {
            return true;
        }

        /// <summary>
        /// Each request check defaults to false, so without an override every incoming voting
        /// request is declined.
        /// </summary>
        protected virtual bool onVerifyMissRequest(LGData data)
        {
            return false;
        }

        protected virtual bool onVerifyPlayerDropRequest(LGData data)
        {
            return false;
        }

        protected virtual bool onVerifyPlaceDropRequest(int pid)
        {
            return false;
        }

        protected virtual bool onVerifyDrawRequest(LGData data)
        {
            return false;
        }

        protected virtual bool onVerifySurrenderRequest(LGData data)
        {
            return false;
        }

        protected virtual bool onVerifyFinishRequest(LGData data)
        {
            return false;
        }

        protected virtual bool onVerifyRoundEndRequest(LGData data)
        {
            return false;
        }

        /// <summary>
        /// Decides whether this client sends round and game end itself; true by default, so the
        /// command chain is bypassed unless overridden.
        /// </summary>
        protected virtual bool onIsResponsible()
        {
            return true;
        }

        protected virtual void onRoundBeginOffer(LGMError error)
        {
            
        }

        protected virtual void onLoadRecoverData(LGMError error, LGData data)
        {
            
        }

        protected virtual void onRandom(LGMError error, string data)
        {
            
        }

        protected virtual void onShuffle(LGMError error, string data)
        {
            
        }

        /// <summary>
        /// The onSend* methods share one order: model before-hook, queue the subject/info pair, ask
        /// root, model after-hook. The pair is queued before the root call so it is already waiting
        /// when rootVotingRequestApproved dequeues it.
        /// </summary>
        protected virtual void onSendMiss(int pid)
        {
			LGMGamePlace p = m_model.placeById(pid);
			m_model.onSendMissBefore(p);
			m_votingsSent.Enqueue("miss");
            m_votingsSent.Enqueue(pid);
            if (root != null)
            {
                LGData data = new LGData("user");
                // Needs the place to have a user; the request carries that user's id, the game
                // score and the getWinForPlace win.
                data.attrAddInt("id", p.m_user.m_id);
                data.attrAddInt("score", p.m_scoreGame);
                int win = m_model.getWinForPlace(p);
                data.attrAddInt("win", win);
                root.gameVotingMiss(data);
            }
			m_model.onSendMissAfter(p);
        }

        /// <summary>
        /// Same payload as a miss request, sent as a player drop voting.
        /// </summary>
        protected virtual void onSendPlayerDrop(int pid)
        {
			LGMGamePlace p = m_model.placeById(pid);
			m_model.onSendPlayerDropBefore(p);
			m_votingsSent.Enqueue("player_drop");
            m_votingsSent.Enqueue(pid);
            if (root != null)
            {
                LGData data = new LGData("user");
                data.attrAddInt("id", p.m_user.m_id);
                data.attrAddInt("score", p.m_scoreGame);
				int win = m_model.getWinForPlace (p);
                data.attrAddInt("win", win);
                root.gameVotingPlayerDrop(data);
            }
			m_model.onSendPlayerDropAfter(p);
        }

        protected virtual void onSendPlaceDrop(int pid)
        {
			LGMGamePlace p = m_model.placeById(pid);
			m_model.onSendPlaceDropBefore(p);
			m_votingsSent.Enqueue("place_drop");
            m_votingsSent.Enqueue(pid);
            if (root != null)
            {
                // Unlike the other requests this sends root's own place object for pid rather than
                // an LGData node.
                LGMPlace model = root.place(pid);
                root.gameVotingPlaceDrop(model);
            }
			m_model.onSendPlaceDropAfter(p);
        }

        /// <summary>
        /// No place is involved, so null is queued as info and revote passes nothing on.
        /// </summary>
        protected virtual void onSendDraw()
        {
			m_model.onSendDrawBefore();
            m_votingsSent.Enqueue("draw");
            m_votingsSent.Enqueue(null);
            if (root != null)
            {
                LGData data = this.makeResultsData(false);
                root.gameVotingDraw(data);
            }
			m_model.onSendDrawAfter();
        }

        /// <summary>
        /// Surrender always refers to this client's own place; full results are sent with a
        /// surrender attribute holding m_myPlace.
        /// </summary>
        protected virtual void onSendSurrender()
        {
			LGMGamePlace p = m_model.placeById(m_myPlace);
			m_model.onSendSurrenderBefore(p);
			m_votingsSent.Enqueue("surrender");
            m_votingsSent.Enqueue(m_myPlace);
            if (root != null)
            {
                LGData data = this.makeResultsData(false);
                data.attrAddInt("surrender", m_myPlace);
                root.gameVotingSurrender(data);
            }
			m_model.onSendSurrenderAfter(p);
        }

        /// <summary>
        /// Also replaces m_roundResults through makeRoundResultsData when root is present.
        /// </summary>
        protected virtual void onSendRoundEnd()
        {
			m_model.onSendRoundEndBefore();
			m_votingsSent.Enqueue("round_end");
            m_votingsSent.Enqueue(null);
            if (root != null)
            {
                LGData data = this.makeRoundResultsData(false);
                root.gameVotingRoundEnd(data);
            }
			m_model.onSendRoundEndAfter();
        }

        /// <summary>
        /// Sends full results for every place as the game end proposal.
        /// </summary>
        protected virtual void onSendGameEnd()
        {
			m_model.onSendGameEndBefore();
			m_votingsSent.Enqueue("game_end");
            m_votingsSent.Enqueue(null);
            if (root != null)
            {
                LGData data = this.makeResultsData(false);
                root.gameVotingEnd(data);
            }
			m_model.onSendGameEndAfter();
        }

        /// <summary>
        /// Sealed so a round counts as running exactly when the game does.
        /// </summary>
        protected sealed override bool onIsRoundRun()
        {
            return isGameRun();
        }

        #region ROOT CALLBACK

        /// <summary>
        /// The command chain is created after the base call, from m_myPlace as it stands then.
        /// </summary>
        public sealed override void rootPlayerEnter(global::SELSALIO.Models.LGMError error, global::SELSALIO.Models.LGMTable table, global::SELSALIO.Models.LGMPlace place, global::SELSALIO.Common.LGData data)
        {
            base.rootPlayerEnter(error, table, place, data);
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>" + " table = " + table.m_id + " place = " + place.m_id + " data = " + data.toPrettyString());
            m_responsibles = new LGGameCommandChain(m_myPlace);
        }
        
        /// <summary>
        /// An error return keeps the chain; only a successful leave destroys and clears it.
        /// </summary>
        public sealed override void rootPlayerLeave(global::SELSALIO.Models.LGMError error)
        {
            base.rootPlayerLeave(error);
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
            if (error != null)
            {
                return;
            }
            if (m_responsibles != null)
            {
                m_responsibles.destroy();
                m_responsibles = null;
            }
        }

        public sealed override void rootGameOffer(global::SELSALIO.Models.LGMError error)
        {
            base.rootGameOffer(error);
        }

        /// <summary>
        /// m_misser is cleared before the base call and the uid map rebuilt after it; setting
        /// m_recovered and clearing m_recoverID lets gameSaveRecoverData send from the start of the
        /// game.
        /// </summary>
        public sealed override void rootGameBegin(global::SELSALIO.Models.LGMError error, global::SELSALIO.Common.LGData data)
        {
            m_misser = false;
            base.rootGameBegin(error, data);
            this.updatePlacesUids();
            m_recovered = true;
            m_recoverID = 0;
        }

        /// <summary>
        /// Subclass first, then model, both with the same error and data.
        /// </summary>
        public void rootReceive(LGMError error, LGData data)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());
            this.onReceive(error, data);
            m_model.receive(error, data);
        }

        /// <summary>
        /// The root place is mapped to the model's place by id before the model is told.
        /// </summary>
        public void rootTurnTimeIsUpForPlace(global::SELSALIO.Models.LGMPlace place)
        {
            onTurnTimeIsUpForPlace(place);
            var p = m_model.placeById(place.m_id);
            m_model.turnTimeIsUpForPlace(p);
        }

        public void rootGameTimeIsUpForPlace(LGMPlace place)
        {
            onGameTimeIsUpForPlace(place);
            var p = m_model.placeById(place.m_id);
            m_model.gameTimeIsUpForPlace(p);
        }

        /// <summary>
        /// Answers the oldest sent voting. On success its pair is removed, its subject becomes
        /// current and a miss arms m_missTry. If another voting is already active the pair moves to
        /// m_votingsQueued for revote; any other error discards it, and the two later error checks
        /// only log.
        /// </summary>
        public void rootVotingRequestApproved(LGMError error)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
            if (error != null)
            {
                if (error.m_id == LGMError.errorGameVotingAlreadyActivated)
                {
                    logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id + " errorGameVotingAlreadyActivated");
                    object subj = m_votingsSent.Dequeue();
                    m_votingsQueued.Enqueue(subj);
                    object info = m_votingsSent.Dequeue();
                    m_votingsQueued.Enqueue(info);
                }
                else
                {
                    m_votingsSent.Dequeue();
                    m_votingsSent.Dequeue();
                }
                if (error.m_id == LGMError.errorGameVotingIncorrectSuggestion)
                {
                    logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id + " errorGameVotingIncorrectSuggestion");
                }
                if (error.m_id == LGMError.errorGameVotingIncorrectSubject)
                {
                    logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id + " errorGameVotingIncorrectSubject");
                }
            }
            else
            {
                // The info item is not needed once approved; the subject alone drives the later
                // accept, decline and close callbacks.
                m_subject = m_votingsSent.Dequeue() as string;
                m_votingsSent.Dequeue();
                if (m_subject.Equals("miss"))
                {
                    m_missTry = true;
                }
                this.onVotingStarted(m_subject);
                m_model.votingStarted(m_subject);
            }
        }

        /// <summary>
        /// The request handlers share one shape: record the subject even when m_misser makes them
        /// return without reply, ask the matching onVerify* hook, then accept or decline through
        /// root.
        /// </summary>
        public void rootVotingMiss(LGData data)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());
            m_subject = "miss";
            if (m_misser)
            {
                return;
            }
            int id = data.attrInt("id");
            // The place is found from the request's user id and passed to the model only when
            // accepting.
            var p = m_model.placeByUserId(id);
            if (this.onVerifyMissRequest(data))
            {
                if (root != null)
                {
                    root.gameVotingAccept();
                    // The model hears of the answer only when root is present, and only the miss,
                    // player drop and place drop handlers tell it at all.
                    m_model.votingAccept(m_subject, p);
                }
                
            }
            else
            {
                if (root != null)
                {
                    root.gameVotingDecline();
                    m_model.votingFailed(m_subject);
                }
            }
        }

        public void rootVotingPlayerDrop(LGData data)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());
            m_subject = "player_drop";
            if (m_misser)
            {
                return;
            }
            int id = data.attrInt("id");
            var p = m_model.placeByUserId(id);
            if (this.onVerifyPlayerDropRequest(data))
            {
                if (root != null)
                {
                    root.gameVotingAccept();
                    m_model.votingAccept(m_subject, p);
                }
            }
            else
            {
                if (root != null)
                {
                    root.gameVotingDecline();
                    m_model.votingFailed(m_subject);
                }
            }
        }

        public void rootVotingPlaceDrop(LGMPlace place)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> place = " + place.m_id);
            m_subject = "place_drop";
            if (m_misser)
            {
                return;
            }
            // Place drops arrive with root's place object, so the model place is found by its id
            // and the check receives the id alone.
            var p = m_model.placeById(place.m_id);
            if (this.onVerifyPlaceDropRequest(place.m_id))
            {
                if (root != null)
                {
                    root.gameVotingAccept();
                    m_model.votingAccept(m_subject, p);
                }
            }
            else
            {
                if (root != null)
                {
                    root.gameVotingDecline();
                    m_model.votingFailed(m_subject);
                }
            }
        }

        public void rootVotingDraw(LGData data)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());
            m_subject = "draw";
            if (m_misser)
            {
                return;
            }
            if (this.onVerifyDrawRequest(data))
            {
                if (root != null)
                {
                    root.gameVotingAccept();
                }
            }
            else
            {
                if (root != null)
                {
                    root.gameVotingDecline();
                }
            }
        }

        public void rootVotingSurrender(LGData data)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());
            m_subject = "surrender";
            if (m_misser)
            {
                return;
            }
            if (this.onVerifySurrenderRequest(data))
            {
                if (root != null)
                {
                    root.gameVotingAccept();
                }
            }
            else
            {
                if (root != null)
                {
                    root.gameVotingDecline();
                }
            }
        }

        public void rootVotingFinish(LGData data)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());
            m_subject = "game_end";
            if (m_misser)
            {
                return;
            }
            if (this.onVerifyFinishRequest(data))
            {
                if (root != null)
                {
                    root.gameVotingAccept();
                }
            }
            else
            {
                if (root != null)
                {
                    root.gameVotingDecline();
                }
            }
        }

        public void rootVotingRoundEnd(LGData data)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());
            m_subject = "round_end";
            if (m_misser)
            {
                return;
            }
            // Called for its side effect: m_roundResults is refreshed from current scores, so a
            // following rootVotingRoundBegin gives the model current round results even on a
            // client that did not propose the round end.
            this.makeRoundResultsData(false);
            if (this.onVerifyRoundEndRequest(data))
            {
                if (root != null)
                {
                    root.gameVotingAccept();
                }
            }
            else
            {
                if (root != null)
                {
                    root.gameVotingDecline();
                }
            }
        }

        /// <summary>
        /// Not gated by m_misser: the model first closes the round with the stored m_roundResults,
        /// then gets the offer of a new one.
        /// </summary>
        public void rootVotingRoundBegin()
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
            m_subject = "round_begin";
            this.onRoundBeginOffer(null);
			m_model.roundEnd (m_roundResults);
            m_model.roundBeginOffer();
        }

        /// <summary>
        /// Custom votings are only logged.
        /// </summary>
        public void rootVotingCustom(LGData data)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());
        }

        /// <summary>
        /// Errors are only logged; a vote from a place is reported to the hook and the model under
        /// the current m_subject.
        /// </summary>
        public void rootVotingAccept(LGMError error, LGMPlace place)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> place = " + place.m_id);
            if (error != null)
            {
                if (error.m_id == LGMError.errorGameVotingAlreadyVoted)
                {
                    logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id + " errorGameVotingAlreadyVoted");
                }
                if (error.m_id == LGMError.errorGameVotingNotInvolved)
                {
                    logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id + " errorGameVotingNotInvolved");
                }
                if (error.m_id == LGMError.errorGameVotingNotActivated)
                {
                    logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id + " errorGameVotingNotActivated");
                }
                if (error.m_id == LGMError.errorGameCantVote)
                {
                    logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id + " errorGameCantVote");
                }
            }
            else
            {
                this.onVotingAccept(m_subject, place);
                var p = m_model.placeById(place.m_id);
                m_model.votingAccept(m_subject, p);
            }
        }

        /// <summary>
        /// A decline from any place is passed to the model as a failed voting under m_subject;
        /// errors are only logged.
        /// </summary>
        public void rootVotingDecline(LGMError error, LGMPlace place)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> place = " + place.m_id);
            if (error != null)
            {
                if (error.m_id == LGMError.errorGameVotingAlreadyVoted)
                {
                    logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id + " errorGameVotingAlreadyVoted");
                }
                if (error.m_id == LGMError.errorGameVotingNotInvolved)
                {
                    logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id + " errorGameVotingNotInvolved");
                }
                if (error.m_id == LGMError.errorGameVotingNotActivated)
                {
                    logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id + " errorGameVotingNotActivated");
                }
                if (error.m_id == LGMError.errorGameCantVote)
                {
                    logMsg("<color=red><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> with error - " + error.m_id + " errorGameCantVote");
                }
            }
            else
            {
                m_model.votingFailed(m_subject);
            }
        }

        /// <summary>
        /// result 1 means the voting passed and any other value counts as failure; a pass turns an
        /// armed m_missTry into m_misser. Afterwards subject and m_missTry are cleared and at most
        /// one queued voting is re-sent, which then waits for its own approval.
        /// </summary>
        public void rootVotingClose(int result)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> result = " + result);
            if (result == 1)
            {
                this.onVotingSuccessful(m_subject);
                m_model.votingSuccessful(m_subject);
                if (m_missTry)
                {
                    m_misser = true;
                }
            }
            else
            {
                this.onVotingFailed(m_subject);
                m_model.votingFailed(m_subject);
            }
            m_missTry = false;
            m_subject = string.Empty;
            if (m_votingsQueued.Count > 0)
            {
                revote();
            }
        }

        /// <summary>
        /// Handled like a close with neither success nor failure reported; the error is not read.
        /// </summary>
        public void rootVotingDrop(LGMError error)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>");
            m_missTry = false;
            m_subject = string.Empty;
            if (m_votingsQueued.Count > 0)
            {
                revote();
            }
        }

        /// <summary>
        /// A save notice with the id read from table data is ignored. Otherwise, while m_recovered
        /// is false, fresh recover data is requested from root and the model is told of the save;
        /// once recovered, the notice has no effect.
        /// </summary>
        public void rootSaveRecoverData(LGMError error, int sid)
        {
            if (sid == m_recoverID)
            {
                return;
            }
            if (!m_recovered)
            {
                logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color>" + " Fuck, my recover data is old! Loading new data..");
                if (root != null)
                {
                    root.gameLoadRecoverData();
                }
                m_model.saveRecoverData(error, sid);
            }
        }

        /// <summary>
        /// m_recovered is set only if a state was saved here, it is still unconfirmed and
        /// onVerifyData accepts the data/RecoverData node against it; in every case the data node
        /// is then loaded into the subclass and the model, with true as last argument.
        /// </summary>
        public void rootLoadRecoverData(LGMError error, LGData data)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data.toPrettyString());
            if (m_currentGameState != null && !m_recovered && this.onVerifyData(m_currentGameState, data.node("data").node("RecoverData")))
            {
                m_recovered = true;
            }
            onLoadRecoverData(error, data.node("data"));
            m_model.loadRecoverData(error, data.node("data"), true);
        }

        /// <summary>
        /// Random and shuffle results go to the subclass hook and then the model, as rootReceive
        /// does.
        /// </summary>
        public void rootRandom(LGMError error, string data)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data);
            onRandom(error, data);
            m_model.random(error, data);
        }

        public void rootShuffle(LGMError error, string data)
        {
            logMsg("<color=green><b>" + MethodBase.GetCurrentMethod().Name + "</b></color> " + data);
            onShuffle(error, data);
            m_model.shuffle(error, data);
        }

        #endregion

        /// <summary>
        /// The game* methods from here forward to root and do nothing without it; those with a
        /// result return false or 0 instead, which therefore also stands for no root.
        /// </summary>
        public void gameSend(LGData data, LGMUser u)
        {
            if (root != null)
            {
                root.gameSend(data, u);
            }
        }

        public void gameSendAll(LGData data)
        {
            if (root != null)
            {
                root.gameSendAll(data);
            }
        }

        public bool gameSetUpTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
        {
            if (root != null)
            {
                return root.gameSetUpTurnTimerAndGameTimer(turnTime, gameTime, place);
            }
            else
            {
                return false;
            }
        }
        
        public bool gameSetUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime, LGMPlace place)
        {
            if (root != null)
            {
                return root.gameSetUpCurrentTurnTimerAndGameTimer(turnTime, gameTime, place);
            }
            else
            {
                return false;
            }
        }

        public bool gameStartTimerForPlace(LGMPlace place)
        {
            if (root != null)
            {
                return root.gameStartTimerForPlace(place);
            }
            else
            {
                return false;
            }
        }

        public void gameStopTimerForPlace(LGMPlace place)
        {
            if (root != null)
            {
                root.gameStopTimerForPlace(place);
            }
        }

        public bool gameIsTimerRunningForPlace(LGMPlace place)
        {
            if (root != null)
            {
                return root.gameIsTimerRunningForPlace(place);
            }
            else
            {
                return false;
            }
        }

        public int gameCurrentTurnTimeForPlace(LGMPlace place)
        {
            if (root != null)
            {
                return root.gameCurrentTurnTimeForPlace(place);
            }
            else
            {
                return 0;
            }
        }

        public int gameCurrentGameTimeForPlace(LGMPlace place)
        {
            if (root != null)
            {
                return root.gameCurrentGameTimeForPlace(place);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// True after a successful miss voting started by this client, until the next game begins.
        /// </summary>
        public bool gameIsMiss()
        {
            return m_misser;
        }

        /// <summary>
        /// Unlike the onSend* methods these pass a payload straight to root, queueing nothing in
        /// m_votingsSent and calling no model hooks.
        /// </summary>
        public void gameVotingMiss(LGData results)
        {
            if (root != null)
            {
                root.gameVotingMiss(results);
            }
        }

        public void gameVotingPlayerDrop(LGData results)
        {
            if (root != null)
            {
                root.gameVotingPlayerDrop(results);
            }
        }

        public void gameVotingPlaceDrop(LGMPlace place)
        {
            if (root != null)
            {
                root.gameVotingPlaceDrop(place);
            }
        }

        public void gameVotingRoundEnd(LGData results)
        {
            if (root != null)
            {
                root.gameVotingRoundEnd(results);
            }
        }

        public void gameVotingEnd(LGData results)
        {
            if (root != null)
            {
                root.gameVotingEnd(results);
            }
        }

        public void gameVotingCustom(LGData data, string subject)
        {
            if (root != null)
            {
                root.gameVotingCustom(data, subject);
            }
        }

        public void gameVotingDrop()
        {
            if (root != null)
            {
                root.gameVotingDrop();
            }
        }

        /// <summary>
        /// The state is stored before the checks so rootLoadRecoverData can verify against it; it
        /// reaches root only for a player whose state is recovered, and the command chain is then
        /// told to close its voting.
        /// </summary>
        public void gameSaveRecoverData(LGData data)
        {
            m_currentGameState = data;
            if (m_joinType != LGJoinType.PLAYER) return;
            if (!m_recovered) return;
            if (root != null)
            {
                root.gameSaveRecoverData(data);
            }
            if (m_responsibles != null)
            {
                m_responsibles.closeVoting();
            }
        }

        public void gameLoadRecoverData()
        {
            if (root != null)
            {
                root.gameLoadRecoverData();
            }
        }

        public void gameRandom(int size, int max)
        {
            if (root != null)
            {
                root.gameRandom(size, max);
            }
        }

        public void gameShuffle(int size)
        {
            if (root != null)
            {
                root.gameShuffle(size);
            }
        }
         
        /// <summary>
        /// These entry points go through the overridable onSend* methods, so a subclass override
        /// also changes what revote re-sends.
        /// </summary>
        public void gameSendMiss(int pid)
        {
            this.onSendMiss(pid);
        }

        public void gameSendPlayerDrop(int pid)
        {
            this.onSendPlayerDrop(pid);
        }

        public void gameSendPlaceDrop(int pid)
        {
            this.onSendPlaceDrop(pid);
        }

        public void gameSendDraw()
        {
            this.onSendDraw();
        }

        public void gameSendSurrender()
        {
			this.onSendSurrender();
        }

        /// <summary>
        /// A responsible client sends the round end at once. Otherwise the command chain votes on
        /// round_end and the callback calls onSendRoundEnd when the chain reacts; without a chain
        /// nothing is sent.
        /// </summary>
        public void gameSendRoundEnd()
        {
            if (this.onIsResponsible())
            {
                this.onSendRoundEnd();
            }
            else if (m_responsibles != null)
            {
                // The callback's argument is ignored; LGCallback.lgCallback wraps the delegate
                // together with this instance, and the chain receives it as its reaction before
                // vote is called.
                System.Action<object> callback = (object o) => {
                    this.onSendRoundEnd();
                };
                LGCallback c = LGCallback.lgCallback(this, callback);
                m_responsibles.reaction = c;
                m_responsibles.subject = "round_end";
                m_responsibles.vote();
            }
        }

        /// <summary>
        /// Same as gameSendRoundEnd for game_end, ending in onSendGameEnd.
        /// </summary>
        public void gameSendGameEnd()
        {
            if (this.onIsResponsible())
            {
                this.onSendGameEnd();
            }
            else if (m_responsibles != null)
            {
                System.Action<object> callback = (object o) => {
                    this.onSendGameEnd();
                };
                LGCallback c = LGCallback.lgCallback(this, callback);
                m_responsibles.reaction = c;
                m_responsibles.subject = "game_end";
                m_responsibles.vote();
            }
        }
        #region Explicit interface implementation RootCallback

        /// <summary>
        /// Each explicit ILGGameDistributed1 member forwards unchanged to the member of the same
        /// name on this instance.
        /// </summary>
        void ILGGameDistributed1.rootView(LGSGame window)
        {
            this.rootView(window);
        }

        void ILGGameDistributed1.rootCreate(LGAdapterStandard adapter)
        {
            this.rootCreate(adapter);
        }

        void ILGGameDistributed1.rootSleep()
        {
            this.rootSleep();
        }

        void ILGGameDistributed1.rootDestroy(bool down)
        {
            this.rootDestroy(down);
        }

        void ILGGameDistributed1.rootShow()
        {
            this.rootShow();
        }

        void ILGGameDistributed1.rootHide()
        {
            this.rootHide();
        }

        void ILGGameDistributed1.rootHardButton()
        {
            this.rootHardButton();
        }

        void ILGGameDistributed1.rootIntention(int intention)
        {
            this.rootIntention(intention);
        }

        void ILGGameDistributed1.rootCreatorEnter(LGMTable t)
        {
            this.rootCreatorEnter(t);
        }

        void ILGGameDistributed1.rootCreatorLeave(LGMError e)
        {
            this.rootCreatorLeave(e);
        }

        void ILGGameDistributed1.rootWaiterEnter(LGMError error, LGMTable table, LGData data)
        {
            this.rootWaiterEnter(error, table, data);
        }

        void ILGGameDistributed1.rootWaiterLeave(LGMError error)
        {
            this.rootWaiterLeave(error);
        }

        void ILGGameDistributed1.rootWatcherEnter(LGMError error, LGMTable table, LGData data)
        {
            this.rootWatcherEnter(error, table, data);
        }

        void ILGGameDistributed1.rootWatcherLeave(LGMError error)
        {
            this.rootWatcherLeave(error);
        }

        void ILGGameDistributed1.rootPlayerAdd(LGMError error, LGMPlace place, Dictionary<int, int> order)
        {
            this.rootPlayerAdd(error, place, order);
        }

        void ILGGameDistributed1.rootPlayerDel(LGMError error, LGMPlace place, Dictionary<int, int> order)
        {
            this.rootPlayerDel(error, place, order);
        }

        void ILGGameDistributed1.rootWaiterAdd(LGMUser waiter)
        {
            this.rootWaiterAdd(waiter);
        }

        void ILGGameDistributed1.rootWaiterDel(LGMUser waiter)
        {
            this.rootWaiterDel(waiter);
        }

        void ILGGameDistributed1.rootPlayerAddToPlace(LGMPlace place, Dictionary<int, int> order)
        {
            this.rootPlayerAddToPlace(place, order);
        }

        void ILGGameDistributed1.rootPlayerDelFromPlace(LGMPlace place, Dictionary<int, int> order)
        {
            this.rootPlayerDelFromPlace(place, order);
        }

        void ILGGameDistributed1.rootWatcherAdd(LGMUser watcher)
        {
            this.rootWatcherAdd(watcher);
        }

        void ILGGameDistributed1.rootWatcherDel(LGMUser watcher)
        {
            this.rootWatcherDel(watcher);
        }

        void ILGGameDistributed1.rootGameAccept(LGMError error, LGMPlace place)
        {
            this.rootGameAccept(error, place);
        }

        void ILGGameDistributed1.rootTop(LGMError error, LGData top)
        {
            this.rootTop(error, top);
        }

        void ILGGameDistributed1.rootGameEnd(LGData data)
        {
			this.rootGameEnd(data);
        }

        void ILGGameDistributed1.rootError(LGMError error)
        {
            this.rootError(error);
        }

        #endregion

        #region Explicit interface implementation GameOnly
        /// <summary>
        /// Each explicit ILGGameDistributed2 member forwards unchanged to the member of the same
        /// name on this instance.
        /// </summary>
        string ILGGameDistributed2.gameHandle()
        {
            return gameHandle();
        }

        int ILGGameDistributed2.roomId()
        {
            return roomId();
        }

        int ILGGameDistributed2.gameId()
        {
            return gameId();
        }

        int ILGGameDistributed2.gameTable()
        {
            return gameTable();
        }

        int ILGGameDistributed2.gameBet()
        {
            return gameBet();
        }

        int ILGGameDistributed2.gameFee()
        {
            return gameFee();
        }

        bool ILGGameDistributed2.isGameRun()
        {
            return isGameRun();
        }

        bool ILGGameDistributed2.isRoundRun()
        {
            return isRoundRun();
        }

        void ILGGameDistributed2.gameApplyConvention(SELSALIO.Game.Common.Convention.LGMGameConvention convention)
        {
            gameApplyConvention(convention);
        }

        void ILGGameDistributed2.gamePlayerEnterToPlace()
        {
            gamePlayerEnterToPlace();
        }

        void ILGGameDistributed2.gamePlayerEnterToPlace(int pid)
        {
            gamePlayerEnterToPlace(pid);
        }

        void ILGGameDistributed2.gameWatcherEnter()
        {
            gameWatcherEnter();
        }

        void ILGGameDistributed2.gameAccept()
        {
            gameAccept();
        }

        void ILGGameDistributed2.gameVotingDraw()
        {
            gameVotingDraw();
        }

        void ILGGameDistributed2.gameVotingSurrender()
        {
            gameVotingSurrender();
        }

        void ILGGameDistributed2.gameVotingAccept()
        {
            gameVotingAccept();
        }

        void ILGGameDistributed2.gameVotingDecline()
        {
            gameVotingDecline();
        }

        void ILGGameDistributed2.gameDrop()
        {
            gameDrop();
        }
        #endregion
    }
}
