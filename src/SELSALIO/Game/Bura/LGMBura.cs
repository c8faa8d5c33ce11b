/*
 * Runs a Bura card table. Shuffle data from the network deals the hands and sets a trump card
 * aside. Each "Turn" or "Combo" message is checked against m_avail, the precomputed list of
 * allowed card sets, and the played cards are laid on the field in rows of placeCount columns.
 * After each accepted move, getNext advances m_next and m_phase, and setAvail rebuilds m_avail for
 * the next seat to act. Once every seat has played, endTurn scores the trick for m_current,
 * refills hands and, at the end of a round, converts round points into game points. State is saved
 * for recovery after every accepted move and can be rebuilt from that data.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Bura.Convention;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Data;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Bura
{
	public class LGMBura : LGMGame
	{
		public bool 						m_gameInfo;
		public  bool m_autoend;		
		public LGMBuraDeck m_deck;	
		public LGMCardTrash m_trash;	
		public LGMCardField m_field;	
		public LGMCardTrump m_trump;

		/// <summary>
		/// Moves the seat m_next may make: each entry is a list of card ids. A combo entry is laid
		/// out as place index, combo type, then the negated ids of the combo cards.
		/// </summary>
		private List<List<int>> 		    m_avail;		
		private List<int> 				    m_queue;
		private List<int>       		    m_backup;	
		/// <summary>
		/// Becomes true once the deck ran dry in fillHands and the set-aside trump card was put
		/// back to be dealt as the last card.
		/// </summary>
		private bool m_empty;
		/// <summary>
		/// The card taken off the deck at the deal to show the trump suit. It stays out of the deck
		/// until fillHands runs out of cards.
		/// </summary>
		private LGMCard                     m_trumpPiece;	
		/// <summary>
		/// Cards still to be drawn, counting the set-aside trump card until m_empty is set.
		/// </summary>
		private int m_deckcount;
		/// <summary>
		/// Seat that led the trick, then whoever is beating it so far. A value of -1 before the
		/// deal means beginGame(data) picks the leader from the shuffle data.
		/// </summary>
		private int m_current;
		private int m_next;
		private int m_maxPiecesInFirstTurn;
		private int m_maxCardsInHand;
		private int m_maxScore;
		/// <summary>
		/// Number of seats that have played in the current trick, which is also the field column
		/// for the next card. It equals placeCount once the trick is complete.
		/// </summary>
		private int	m_phase;

		public LGMBura (){}
		public List < List < int >>getAvail ()
		{
			return m_avail;
		}
		/// <summary>
		/// A null place gets id 0 and no user; any other place keeps its own id and user whether or
		/// not it is the local seat.
		/// </summary>
		public sealed override LGMGamePlace placeNew (LGMPlace place)
		{
			LGMBuraPlace p;
			if (place == null) {
				p = new LGMBuraPlace (0, place, null);
			} else if (place.isMyPlace ()) {
				p = new LGMBuraPlace (place.m_id, place, place.m_user);
			} else {
				p = new LGMBuraPlace (place.m_id, place, place.m_user);
			}
			p.m_game = this;
			return p;
		}
		protected sealed override bool onCreate ()
		{
			// Rank order used for card comparison, with 10 ranked above K.
			LGMCard.setValuesOrder ("6,7,8,9,J,Q,K,10,A");
			m_queue = new List < int >();
			m_deck = LGMBuraDeck.deck();
			m_deck.m_model = this;
			m_deck.fill (3);
			m_trash = LGMCardTrash.trash ();
			m_field = LGMCardField.field ();
			m_trump = LGMCardTrump.trump (0);
			m_autoend = true;
			m_current = 0;
			m_avail = new List < List < int >>();
			m_backup = new List < int >();
			return true;
		}
		protected sealed override void onTurnMake (bool make, LGMGamePlace place)
		{
			// Ignored for place id 1. Otherwise an empty deck is refilled and the trash cleared,
			// or one card taken from the deck goes to the field.
			if (place.m_id == 1) {
				return;
			}
			if (m_deck.cardCount () == 0) {
				m_deck.fill (3);
				m_trash.clean ();
			} else {
				LGMCard m = m_deck.cardUse (4);
				m.move (m_field);
			}
		}

		protected override void onGameBegin (bool begin)
		{
			// With rules 1 the leader is not known yet; -1 makes beginGame(data) compute it from
			// the shuffle data.
			if (((object)m_convention as LGMBuraConvention).m_rules == 1) {
				m_current =  -1;
			} else {
				m_current = 0;
			}
			m_next = m_current;
		}

		protected sealed override void onGameEnd (LGMGameResult result)
		{
			((LGABura)m_adapterHelper).m_state = 0;
			m_field.clean ();
			m_trash.clean ();
			m_deck.clean ();
			m_trump.clean ();
			for (int i = 0; i < m_convention.m_placeCount; i++) {
				if (placeAt (i) == null || !placeAt (i).isOccupy ()) {
					continue;
				}
				placeAt (i).m_scoreGame = 0;
				placeAt (i).m_scoreRound = 0;
			}
		}
		public void onOptions ()
		{
			m_autoend = true;
		}
		public void turn (string cards)
		{
			// The player is sent 0-based; onReceive adds 1 and turnMake subtracts it again.
			LGData data = LGData.lgData ("Turn");
			data.attrAdd ("cards", cards);
			data.attrAddInt ("player", m_adapterHelper.m_myPlace - 1);
			((LGABura)m_adapterHelper).gameSendAll (data);
		}
		public void combo (string cards, int combo)
		{
			// Builds "seat,combo,-id,-id…" to match the layout of combo entries in m_avail. For
			// example, seat 1, combo 2 and cards "5,6,7,8" give "1,2,-5,-6,-7,-8".
			string[] v = cards.Split (',');
			cards = (m_adapterHelper.m_myPlace - 1).ToString () + ","
				+ combo.ToString ();

			for (int i = 0; i < v.Length; i++) {
				cards = cards + "," + (-LGCommon.stringToInt (v[i])).ToString ();
			}
			LGData data = LGData.lgData ("Combo");
			data.attrAdd ("cards", cards);
			data.attrAddInt ("combo", combo);
			data.attrAddInt ("player", m_adapterHelper.m_myPlace - 1);
			((LGABura)m_adapterHelper).gameSendAll (data);
		}
		public void surrender ()
		{
			((LGABura)m_adapterHelper).gameSendSurrender ();
		}
		public int current ()
		{
			return m_current;
		}
		public int next ()
		{
			return m_next;
		}
		public int playerInRound ()
		{
			return m_phase;
		}
		public bool isGameEnd ()
		{
			foreach (LGMGamePlace p in m_places) {
				if (p.m_scoreGame >= m_maxScore) {
					return true;
				}
			}
			return false;
		}
		public bool isRoundEnd ()
		{
			// The round is over when the deck and trump card are used up and the seat to act has
			// no cards left.
			return m_empty && ((LGMBuraPlace)placeAt (m_next)).m_hand.cardCount () == 0;
		}
		public bool isEmpty ()
		{
			return m_empty;
		}
		public void maxScoreSet (int f)
		{
			m_maxScore = f;
		}
		public void gameTypeSet (int type)
		{
			// Type 2 deals three cards per hand, any other type four; the field gets one column
			// per seat.
			if (type == 2) {
				m_maxCardsInHand = 3;
			} else {
				m_maxCardsInHand = 4;
			}
			m_field.m_rows = m_convention.m_placeCount;
		}
		protected sealed override void onShuffle (LGMError error, string data)
		{
			// When shuffleTry returns data, it is broadcast to all players; otherwise the adapter
			// is asked to shuffle again.
			LGData shufflereturn = m_deck.shuffleTry (data);
			if (shufflereturn != null) {
				((LGABura)m_adapterHelper).gameSendAll (shufflereturn);
			} else {
				((LGABura)m_adapterHelper).doShuffle ();
			}
		}
		protected sealed override  void onReceive (LGMError error, LGData data)
		{
			if (data.name () == "ShuffleDeck") {
				// State 2 means the deal has already been done, so a repeated ShuffleDeck cannot
				// deal twice.
				if (((LGABura)m_adapterHelper).m_state == 2) {
					return;
				}
				((LGABura)m_adapterHelper).m_state = 2;
				beginGame (data);
				saveRecoverData ();
			} else if (data.name () == "Turn") {
				string s = data.attrStr ("cards");
				int player = data.attrInt ("player") + 1;
				if (!turnMake (s, player)) return;
				if (m_gameInfo) {
					// getNext has already counted the mover, so m_phase equal to placeCount means
					// every seat has played this trick.
					if (m_phase == m_convention.m_placeCount) {
						m_gameInfo = endTurn ();
						// Round or game end is sent later from onTurnEnd when the scheduled event
						// fires, not immediately. The adapter state (5 for game end, 4 for round
						// end) is set right away, so the save below records it.
						eventSign ("bura_turn_end", onTurnEnd);
						eventSchedule ("bura_turn_end", 1, 2200, 2200, null);
						this.eventSend("bura_turn_endRevolver", null, 0);
						if (m_gameInfo && isRoundEnd ()) {
							if (isGameEnd ()) {
								logMsg ("game end");
								((LGABura)m_adapterHelper).m_state = 5;
							} else {
								((LGABura)m_adapterHelper).m_state = 4;
							}
						}
					}
					saveRecoverData ();
				}
			} else if (data.name () == "Combo") {
				string cards = data.attrStr ("cards");
				int player = data.attrInt ("player") + 1;
				if (!comboMake (cards, player)) return;
				if (m_gameInfo) {
					saveRecoverData ();
				}
			}
		}
		private void onTurnEnd (LGEvent e)
		{
			// Unsubscribes first so that the handler runs once per finished trick.
			eventUnsign ("bura_turn_end", onTurnEnd);
			eventUnschedule ("bura_turn_end");
			if (m_gameInfo && isRoundEnd ()) {
				if (isGameEnd ()) {
					((LGABura)m_adapterHelper).gameSendGameEnd ();
				} else {
					((LGABura)m_adapterHelper).gameSendRoundEnd ();
				}
			}
		}
		public void saveRecoverData ()
		{
			LGData d = LGData.lgData ("RecoverData");
			d.attrAddInt ("state", ((LGABura)m_adapterHelper).m_state);
			d = saveRecoverData (d);
			// Per-player nodes are added only once a deal has happened (state above 1).
			if (((LGABura)m_adapterHelper).m_state > 1) {
				foreach (LGMGamePlace p in m_places) {
					if (p.m_user != null) {
						LGData ud = LGData.lgData ("player");
						ud.attrAddInt ("id", p.m_user.m_id);
						ud.attrAddInt ("place", p.m_id);
						ud.attrAddInt ("misser", p.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateMiss ? 1
							: 0);
						ud.attrAddInt ("score", p.m_scoreGame);
						ud.attrAddInt ("points", p.m_scoreRound);
						d.nodeAdd (ud);
					}
				}
			}
			((LGABura)m_adapterHelper).gameSaveRecoverData (d);
		}
		public LGData saveRecoverData (LGData d)
		{
			// Before a deal there is no table to save, so only the header attributes go out.
			if (!m_gameInfo) {
				return d;
			}
			d.attrAddInt ("phase", m_phase);
			d.attrAddInt ("empty", m_empty ? 1 : 0);
			LGData b = new LGData ("deck");
			int i = 0;
			for (; i < m_deck.cardCount (); i++) {
				b.attrAddInt ("c" + i, m_deck.cardAt (i).m_id);
			}
			d.nodeAdd (b);
			LGData win = new LGData ("winners");
			d.nodeAdd (win);
			LGData game = new LGData ("gameInfo");
			game.attrAddInt ("current", m_current);
			game.attrAddInt ("next", m_next);
			int pi = 0;
			// Seats 0 to 5 are scanned; a seat without a place gets no hand node.
			for (; pi < 6; pi++) {
				if (placeAt (pi) != null) {
					LGData h = new LGData ("user" + pi);
					i = 0;
					for (; i < ((LGMBuraPlace)placeAt (pi)).m_hand.cardCount (); i++) {
						h.attrAddInt ("c" + i, ((LGMBuraPlace)placeAt (pi)).m_hand.cardAt (i).m_id);
					}
					game.nodeAdd (h);
				}
			}
			LGData t = new LGData ("table");
			i = 0;
			for (; i < m_field.cardCount (); i++) {
				// Null field slots are written as 0, which onLoadRecoverData turns back into gaps.
				t.attrAddInt ("c" + i, m_field.cardAt (i) == null ? 0 : m_field.cardAt (i).m_id);
			}
			game.nodeAdd (t);
			LGData deck = new LGData ("deckInfo");
			deck.attrAddInt ("kozyr", m_trump.m_id);
			deck.attrAddInt ("length", m_deckcount);
			game.nodeAdd (deck);
			LGData avail = new LGData ("avail");
			i = 0;
			// Each entry is written as a comma-joined string, combo entries keeping their seat,
			// type and negated ids.
			for (; i < m_avail.Count; i++) {
				string a = m_avail[i][0].ToString ();
				pi = 1;
				for (; pi < m_avail[i].Count; pi++) {
					a = a + "," + m_avail[i][pi];
				}
				avail.attrAdd ("c" + i, a);
			}
			game.nodeAdd (avail);
			d.nodeAdd (game);
			return d;
		}
		protected sealed override void onLoadRecoverData (LGMError error, LGData data, bool immediate)
		{
			logMsg ("LGMBura apply actual recover data");
			// Both the RecoverData node and its gameInfo child must exist, or nothing is restored.
			if (data == null || data.node ("RecoverData") == null || data.node ("RecoverData")
				.node ("gameInfo") == null) {
				logMsg ("LGMDurak fail recover data 1" + (data == null ? "null" : data.toString ()));
				return;
			}
			data = data.node ("RecoverData");
			// Clears the piles and m_avail and sets m_gameInfo before the saved values are loaded.
			beginGame ();
			m_phase = data.attrInt ("phase");
			m_empty = !(data.attrInt ("empty") == 0);
			List < int > l;
			int vi;
			LGData game = data.node ("gameInfo");
			m_current = game.attrInt ("current");
			m_next = game.attrInt ("next");		
			m_deck.fill (0);
			vi = 0;
			for (; data.node ("deck").isAttr ("c" + vi); vi++) {
				LGMCard c = LGMCard.card (data.node ("deck").attrInt ("c" + vi));
				c.move (m_deck);
			}
			LGData table = data.node ("gameInfo").node ("table");
			vi = 0;
			for (; table.isAttr ("c" + vi); vi++) {
				// A 0 id becomes a gap at the same field index, so the row and column layout of
				// the trick is kept.
				LGMCard c = table.attrInt ("c" + vi) == 0 ? LGMCard.gap() : LGMCard.card
					(table.attrInt ("c" + vi));
				c.move (m_field, vi);
			}
			logMsg ("FIELD SET" + m_field.cardCount ());
			int kId = game.node ("deckInfo").attrInt ("kozyr");
			m_trumpPiece = LGMCard.card(kId);
			// Taken from the restored deck count, not from the saved "length" attribute.
			m_deckcount = m_deck.cardCount ();
			m_trump.m_id = m_trumpPiece.m_id;
			if (m_trump.m_view != null) {
				((ILGVCardTrump)m_trump.m_view).m_showCard = true;
				((ILGVCardTrump)m_trump.m_view).m_showSuit = false;
				((ILGVCardTrump)m_trump.m_view).update ();
			}
			LGData av = game.node ("avail");
			vi = 0;
			// Rebuilds m_avail, so checkAvail accepts the same moves as before the save.
			for (; av.isAttr ("c" + vi); vi++) {
				string [] s = av.attrStr ("c" + vi).ToString ().Split (',');
				l = new List < int >();
				for (int i = 0; i < s.Length; i++) {
					l.Add (LGCommon.stringToInt (s[i]));
				}
				m_avail.Add (l);
			}
			while (m_queue.Count > 0) {
				m_queue.RemoveAt (0);
			}
			if (placeMy () != null) {
			}
			// An empty field after restore means no trick is in progress.
			if (m_field.cardCount () == 0){
				GameRevolver.instance.endRound = true;
			}
		}
		protected override int onGetWinPointsForPlace (LGMGamePlace place)
		{
			return ((LGMBuraPlace)place).m_winPoints;
		}
		protected override int onGetWinForPlace (LGMGamePlace place)
		{
			if (place == null) {
				logMsg ("ERROR - Place does not exist !!!!!!");
				return 0;
			}
			logMsg ("Player " + place.m_id + " is the " + place.m_scoreGame + "-th");
			if ((place.m_scoreGame < ((LGMBuraConvention)m_convention).m_maxScore) && isGameEnd ())
			{
				// div sums, over every place below the maximum, how far it is from the maximum.
				// The pot placeCount × bet is split in proportion to that distance. For example,
				// with 3 places, bet 10, max 12 and scores 12, 4 and 8: div is 12, the seat on 4
				// gets 30×8/12 = 20 and the seat on 8 gets 10.
				int div = 0;
				for(int p = 0; p < m_convention.m_placeCount; p++)
					if(placeAt(p).m_scoreGame < ((LGMBuraConvention)m_convention).m_maxScore)
						div += ((LGMBuraConvention)m_convention).m_maxScore - placeAt(p).m_scoreGame; 
				return (int)(m_convention.m_placeCount * m_convention.m_bet * (float)(((LGMBuraConvention)m_convention).m_maxScore - place.m_scoreGame) / div);
			}
			return 0;
		}
		private void beginGame ()
		{
			m_avail = new List < List < int >>();
			m_deck.cleanImmediate ();
			m_trash.clean ();
			m_field.cleanImmediate ();
			m_gameInfo = true;
		}
		private bool beginGame (LGData data)
		{
			beginGame ();
			int i, j;
			LGMCard card = null;
			// Leader chosen as (c3 + c25) mod placeCount from the shuffle data. For example, 7 +
			// 11 with 3 seats gives seat 0.
			if (m_current == -1)					 
			{
				m_current = (data.attrInt("c3") + data.attrInt("c25")) % m_convention.m_placeCount;
				m_next = m_current;
			}
			m_next = m_current;			
			m_deck.fillFromNode(data);
			LGMCardHand[] hand = new LGMCardHand[6];
			j = 0;
			for (; j < 6; j++) {
				hand[j] = new LGMCardHand ();
				if (placeAt (j) != null) {
					// Deals m_maxCardsInHand cards from the end of the deck to every seat that has
					// a place. They are staged in temporary hands and moved to the real hands
					// after the trump card is known.
					for (i = 0; i < m_maxCardsInHand; i++) {
						card = m_deck.cardAt (m_deck.cardCount () - 1);
						card.move (hand[j]);
					}
				}
			}
			// The next card after the deal becomes the trump card. It is removed from the deck's
			// list directly, so it is not drawn until fillHands puts it back.
			m_trumpPiece = m_deck.cardLast ();
			m_deck.cards ().Remove (m_deck.cardLast ());
			m_empty = false;
			m_trump.m_id = m_trumpPiece.m_id;
			if (m_trump.m_view != null) {
				((ILGVCardTrump)m_trump.m_view).m_showCard = true;
				((ILGVCardTrump)m_trump.m_view).m_showSuit = false;
				((ILGVCardTrump)m_trump.m_view).update ();
			}
			j = 0;
			for (; j < 6; j++) {
				LGMBuraPlace p = (LGMBuraPlace)placeAt (j);
				if (p != null) {
					// Each hand is told the trump suit before its cards arrive.
					p.m_hand.m_trump = (int)m_trump.m_suit;
					LGMCardSet s = hand[j].cardsUse ();
					s.move (p.m_hand);
				}
			}
			m_phase = 0;
			setAvail ();
			foreach (LGMGamePlace place in m_places) {
				place.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight;
				place.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite;
			}
			// Only the leader is marked active with a running timer; every other seat is lit white
			// and its timer stopped.
			LGMGamePlace p1 = placeAt (m_current);
			p1.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
			p1.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
			foreach (LGMGamePlace place in m_places) {
				if (place.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive) {
					((LGABura)m_adapterHelper).gameStartTimerForPlace (place.m_place);
				} else {
					((LGABura)m_adapterHelper).gameStopTimerForPlace (place.m_place);
				}
				if(place.m_view != null)
					place.m_view.update ();
			}
			return true;
		}

		private void fillHands ()
		{
			int i, j;
			// The number of dealing rounds is the shortfall of the hand at place 1, and every
			// occupied place is dealt that many times in seat order 0 to 5.
			int l = m_maxCardsInHand - ((LGMBuraPlace)placeAt (1)).m_hand.cardCount ();
			LGMCard card;
			LGMCardHand[] stack = new LGMCardHand[6];
			j = 0;
			for (; j < 6; j++) {
				stack[j] = new LGMCardHand ();
			}
			j = 0;
			for (; j < l; j++) {
				if (m_empty) {
					break;
				}
				for (i = 0; i < 6; i++) {
					if (placeAt (i) == null || !placeAt (i).isOccupy ()) {
						continue;
					}
					// The first time the deck is empty, the trump card goes back into it and is
					// dealt as the last card. A second empty deck ends the dealing.
					if (m_deck.cardCount () == 0) {
						if (m_empty) {
							break;
						}
						m_empty = true;
						m_trumpPiece.move (m_deck);
					}
					card = m_deck.cardLast();
					card.move (stack[i]);
				}
			}
			j = 0;
			for (; j < 6; j++) {
				LGMBuraPlace p = (LGMBuraPlace)placeAt (j);
				if (p != null) {
					LGMCardSet set = stack[j].cardsUse ();
					// Cards are staged per seat and then moved into the hands together.
					set.move (p.m_hand, 1000);
				}
			}
		}
		private bool turnMake(string cards, int player)
		{
			// The player arrives 1-based from onReceive; seats are 0-based from here on.
			player--;
			if (!m_gameInfo) {
				logMsg ("Fail - Not ready for playing");
				return false;
			}
			if (m_next != player) {
				logMsg ("Fail - Not my turn");
				return false;
			}
			Debug.Log("turnMake: "+cards + " cards = " + ((LGMBuraPlace)placeAt (player)).m_hand.cardsPrint());
			// The cards must be in the mover's hand and form one of the sets in m_avail.
			LGMCardSet set = ((LGMBuraPlace)placeAt (player)).m_hand.cardsFind(cards);
			if(set == null){
				Debug.Log("LGMCardSet is NULL");
				return false;
			}
			if (!checkAvail(set.cards())) {
				Debug.Log ("Fail - Unable to place a card to this position");
				return false;
			}
			logMsg ("Turn");
			// The leader adds one gap placeholder per card played before the cards are moved in.
			if (m_phase == 0) {
				for (int i = 0; i < cards.Split (',').Length; i++) {
					m_field.cardAdd (LGMCard.gap());
				}
			}
			foreach(LGMCard c in m_field.cards()){
				logMsg("card "+c.m_id);
			}
			List<string> t = new List<string>(cards.Split (','));
			LGMCardSet s = LGMCardSet.set();
			LGMCardHand h = ((LGMBuraPlace)placeAt (player)).m_hand;
			// The set is built in hand order, so card i of that order goes to row i.
			for(int i = 0; i < h.cardCount(); i++)
			{
				if(t.Contains(h.cardAt(i).m_id.ToString())){
					s.cardAdd(h.cardAt(i));
				}
			}
			for(int i = 0; i < s.cards().Count; i++)
			{
				// Position is row × placeCount + column, where the column is m_phase. For example,
				// with 3 seats at phase 1, two cards go to slots 1 and 4.
				s.setPosition(s.cardAt(i), m_convention.m_placeCount*i + m_phase);
			}
			logMsg("cards move");
			s.move (m_field);
			if (m_phase > 0) {
				// A follower who beats every row becomes m_current; the winner is reported after
				// every following move.
				if (checkBeat ()) {
					m_current = player;
				}
				DeckController.instance.SetWinner(m_current);
			}
			getNext ();
			setAvail ();
			return true;
		}
		private bool comboMake(string cards, int player)
		{
			player--;
			if (!m_gameInfo) {
				logMsg ("Fail - Not ready for playing");
				return false;
			}
			// A combo can only be declared as the lead of a trick.
			if (m_phase > 0) {
				logMsg ("Fail - Not my turn");
				return false;
			}
			int i;
			string [] c = cards.Split (',');	
			LGMCardSet s = LGMCardSet.set();
			i = 2;		
			// The ids from index 2 on are negated back to real ids. Each combo card is placed in
			// column 0 of successive rows.
			for (; i < c.Length; i++) {
				LGMCard card = ((LGMBuraPlace)placeAt (player)).m_hand.cardFind ( - LGCommon.stringToInt (c[i]));
				s.cardAdd (card);
				s.setPosition (s.cardAt (i - 2), m_convention.m_placeCount * (i - 2));
			}
			// Two placeholder cards built from the seat and combo type make the set the same size
			// as the m_avail entry, which starts with those two values. They are removed again
			// once checkAvail passes.
			s.cardAdd (LGMCard.card (LGCommon.stringToInt (c[0])));
			s.cardAdd (LGMCard.card (LGCommon.stringToInt (c[1])));
			if (!checkAvail (s.cards ())) {
				logMsg ("Fail - Unable to place a card to this position");
				return false;
			}
			s.cardDel (s.cardFind (LGCommon.stringToInt (c[0])));
			s.cardDel (s.cardFind (LGCommon.stringToInt (c[1])));
			i = 0;
			for (; i < c.Length - 2; i++) {
				m_field.cardAdd (LGMCard.gap());
			}
			s.move (m_field);
			// The declarer leads the trick; getNext then moves to the next seat and sets m_phase
			// to 1.
			m_current = player;
			m_next = player;
			getNext ();
			setAvail ();
			return m_gameInfo;
		}
		private bool endTurn ()
		{
			LGMBuraPlace p = (LGMBuraPlace)placeAt (m_current);
			int i = 0;
			// Gaps have id 0 and score nothing in pointValue.
			for (; i < m_field.cardCount(); i++) {
				if (m_field.cardAt(i) == null) {
					continue;
				}
				p.m_scoreRound = p.m_scoreRound
					+ pointValue (m_field.cardAt (i).m_id);
			}
			LGMCardSet set = m_field.cardsUse ();
			set.move (p.m_trick, 1000);		
			fillHands ();
			// Adds 1 for the set-aside trump card until it has been put back into the deck.
			m_deckcount = m_deck.cardCount () + (m_empty ? 0 : 1);
			m_phase = 0;
			// The trick winner leads the next trick.
			m_next = m_current;
			// Round end: each occupied seat's round points are compared with the highest. The best
			// scores 0 game points, a seat with 0 points scores 6, more than 30 scores 2 and
			// anything else 4. For example, round points 45, 0 and 25 give 0, 6 and 4.
			if (m_empty && p.m_hand.cardCount () == 0) {
				int max = 0;
				for (i = 0; i < m_convention.m_placeCount; i++) {
					if (placeAt (i) == null || !placeAt (i).isOccupy ()) {
						continue;
					}
					if (placeAt (i).m_scoreRound > max) {
						max = placeAt (i).m_scoreRound;
					}
				}
				for (i = 0; i < m_convention.m_placeCount; i++) {
					if (placeAt (i) == null || !placeAt (i).isOccupy ()) {
						continue;
					}
					if (placeAt (i).m_scoreRound == max) {
						((LGMBuraPlace)placeAt (i)).m_winPoints = 0;
					} else if (placeAt (i).m_scoreRound == 0) {
						((LGMBuraPlace)placeAt (i)).m_winPoints = 6;
					} else if (placeAt (i).m_scoreRound > 30) {
						((LGMBuraPlace)placeAt (i)).m_winPoints = 2;
					} else {
						((LGMBuraPlace)placeAt (i)).m_winPoints = 4;
					}
					placeAt (i).m_scoreGame = placeAt (i).m_scoreGame
						+ ((LGMBuraPlace)placeAt (i)).m_winPoints;
				}
				return true;
			}
			setAvail ();
			return true;
		}
		private void setAvail ()
		{
			m_avail.Clear ();
			// No moves exist while the trick is full or the round is over, and m_avail is left
			// empty.
			if (m_phase == m_convention.m_placeCount) {
				return;
			}
			if (isRoundEnd ()) {
				return;
			}
			int i, j;
			List < int > t;
			int k;
			if (m_phase == 0) {
				LGMCardHand h = ((LGMBuraPlace)placeAt (m_next)).m_hand;
				i = 0;
				for (; i < h.cardCount (); i++) {
					int a = h.cardAt (i).m_id;
					t = new List < int >();
					t.Add (a);
					m_avail.Add (t);
					j = i + 1;
					// For the lead, each card is allowed alone and with the run of following
					// same-suit cards in hand order. Over a wider span, the ends plus one or two
					// inner cards are also allowed. For four same-suit cards at 0 to 3, starting
					// from 0 this gives {0},{0,1},{0,1,2},{0,2},{0,1,2,3},{0,3},{0,1,3},{0,2,3}.
					for (; j < h.cardCount () && h.cardAt (i).m_suit == h.cardAt (j).m_suit; j++) {
						t = new List < int >();
						k = i;
						for (; k <= j; k++) {
							t.Add (h.cardAt (k).m_id);
						}
						m_avail.Add (t);
						if (j - i > 1) {
							t = new List < int >();
							t.Add (h.cardAt (i).m_id);
							t.Add (h.cardAt (j).m_id);
							m_avail.Add (t);
						}
						if (j - i > 2) {
							t = new List < int >();
							t.Add (h.cardAt (i).m_id);
							t.Add (h.cardAt (i + 1).m_id);
							t.Add (h.cardAt (j).m_id);
							m_avail.Add (t);
							t = new List < int >();
							t.Add (h.cardAt (i).m_id);
							t.Add (h.cardAt (i + 2).m_id);
							t.Add (h.cardAt (j).m_id);
							m_avail.Add (t);
						}
					}
				}
				i = 0;
				// Combo entries are added for every occupied seat's full hand, each prefixed with
				// that seat.
				for (; i < 6; i++) {
					if (placeAt (i) == null || !placeAt (i).isOccupy ()) {
						continue;
					}
					t = isInCombo (((LGMBuraPlace)placeAt (i)).m_hand.cards ());
					if (t != null) {
						t.Insert (0, i);
						m_avail.Add (t);
					}
				}
			} else {
				List < LGMCard > h = ((LGMBuraPlace)placeAt (m_next)).m_hand.cards ();
				int cn = h.Count;
				// A follower must play as many cards as were led, k, and may choose any k cards
				// from the hand.
				k = m_field.cardCount () / m_convention.m_placeCount;
				List < int > s = new List < int >();
				List < int > he = new List < int >();
				List < int > te = new List < int >();
				int l = 0;
				// te holds 1-based hand positions in descending order, starting at k…1, and he[j]
				// is the highest value te[j] may reach.
				j = 0;
				for (; j < k; j++) {
					he.Add (cn - j);
					s.Add (k - j);
					te.Add (s[j]);
				}
				i = 0;
				while (i < k) {
					t = new List < int >();
					j = k - 1;
					for (; j > -1; j--) {
						t.Add (h[te[j] - 1].m_id);
					}
					m_avail.Add (t);
					i = 0;
					l++;
					for (; i < k && te[i] == he[i]; i++) {
					}
					// Like an odometer, the lowest slot still below its limit is increased and the
					// slots above it are reset to follow it consecutively. For a hand of 4 and k =
					// 2 this yields {1,2},{1,3},{1,4},{2,3},{2,4},{3,4}; when every slot is at its
					// limit, i reaches k and the loop ends.
					if (i < k) {
						te[i] = te[i] + 1;
						j = i - 1;
						for (; j > -1; j--) {
							s[j] = te[j + 1] + 1;
							te[j] = s[j];
						}
					}
				}
			}
			// Same highlighting and timer handling as at the deal, now for m_next.
			foreach (LGMGamePlace place in m_places) {
				place.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateLight;
				place.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightWhite;
			}	
			LGMGamePlace p = placeAt (m_next);
			p.m_state = LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive;
			p.m_light = LGMGamePlace.LGMGamePlaceLight.LGMGamePlaceLightGreen;
			foreach (LGMGamePlace place in m_places) {
				if (place.m_state == LGMGamePlace.LGMGamePlaceState.LGMGamePlaceStateActive) {
					((LGABura)m_adapterHelper).gameStartTimerForPlace (place.m_place);
				} else {
					((LGABura)m_adapterHelper).gameStopTimerForPlace (place.m_place);
				}
				place.m_view.update ();
			}
		}
		private bool checkAvail (List < LGMCard > a)
		{
			for (int i = 0; i < m_avail.Count; i++) {
				List < int > p = m_avail[i];
				if (p.Count != a.Count) {
					continue;
				}
				bool q = true;
				for (int j = 0; j < a.Count; j++) {
					int n = a[j].m_id;
					// Order does not matter, and either sign of an id matches, so the negated ids
					// in combo entries are found.
					if (!p.Contains (n) && !p.Contains ( - n)) {
						q = false;
						break;
					}
				}
				if (q) {
					return true;
				}
			}
			return false;
		}

		public List < int > isInCombo (List < LGMCard > a)
		{
			List < int > c = new List < int >();		
			// Only a full hand can form a combo. The checks run in the order 1, 2, 4, 3 and the
			// first match wins, so an all-trump hand is reported as 1, not 2.
			if (a.Count != m_maxCardsInHand) {
				return null;
			}
			int i;
			bool first = true;
			i = 0;
			for (; i < a.Count; i++) {
				if (a[i].m_suit != m_trump.m_suit) {
					first = false;
					break;
				}
			}
			if (first) {
				c.Add (1);
				i = 0;
				for (; i < a.Count; i++) {
					c.Add ( - a[i].m_id);
				}
				return c;
			}

			// Type 2: every card shares the first card's suit.
			first = true;
			i = 1;
			for (; i < a.Count; i++) {
				if (a[i].m_suit != a[0].m_suit) {
					first = false;
					break;
				}
			}

			if (first) {
				c.Add (2);
				i = 0;
				for (; i < a.Count; i++) {
					c.Add ( - a[i].m_id);
				}
				return c;
			}

			first = false;
			bool second = true;
			i = 0;
			// Type 4: every card has rank value 14 or 15 (10 or A) and at least one is trump.
			for (; i < a.Count; i++) {
				if (a[i].m_suit == m_trump.m_suit) {
					first = true;
				}
				if (buraValue (a[i].m_value) != 15 && buraValue (a[i].m_value) != 14) {
					second = false;
					break;
				}
			}

			if (first && second) {
				c.Add (4);
				i = 0;
				for (; i < a.Count; i++) {
					c.Add ( - a[i].m_id);
				}
				return c;
			}

			first = false;
			second = true;
			// Type 3: with four-card hands one card may be something other than an A, while with
			// three-card hands every card must be an A, and a trump A is required. The entry lists
			// only the A cards.
			bool third = (m_maxCardsInHand == 4);
			i = 0;
			for (; i < a.Count; i++) {
				if (buraValue (a[i].m_value) != 15 && !third) {
					second = false;
					break;
				}
				if (buraValue (a[i].m_value) != 15 && third) {
					third = false;
				}
				if (buraValue (a[i].m_value) == 15 && a[i].m_suit == m_trump.m_suit) {
					first = true;
				}
			}

			if (first && second) {
				c.Add (3);
				i = 0;
				for (; i < a.Count; i++) {
					if (buraValue (a[i].m_value) == 15) {
						c.Add ( - a[i].m_id);
					}
				}
				return c;
			}
			return null;
		}

		private void getNext ()
		{
			// Steps clockwise over seats 0 to 5, skipping missing or unoccupied places. For
			// example, with seats 0, 1 and 3 taken, 1 goes to 3.
			if (m_next == 5) {
				m_next = 0;
			} else {
				m_next++;
			}
			int i = 0;
			for (; i < 8; i++) {
				if (placeAt (m_next) == null || !placeAt (m_next).isOccupy ()) {
					m_next++;
					if (m_next == 6) {
						m_next = 0;
					}
				} else {
					break;
				}
			}
			// If no occupied seat is found in 8 probes, m_next falls back to m_current and m_phase
			// is not counted.
			if (i == 8) {
				m_next = m_current;
				return;
			}
			m_phase++;
		}
		public override void onSendSurrenderBefore (LGMGamePlace place)
		{
			logMsg ("onSendSurrenderBefore");
			((LGABura)m_adapterHelper).m_state = 5;
			// The surrendering seat's score is raised to m_maxScore during the send so that
			// isGameEnd holds. The old score is kept in m_backup until onSendSurrenderAfter
			// restores it, so the two calls must be paired.
			m_backup.Clear ();
			m_backup.Add (place.m_scoreGame);
			place.m_scoreGame = m_maxScore;
		}
		public override void onSendSurrenderAfter (LGMGamePlace place)
		{
			((LGABura)m_adapterHelper).m_state = 2;
			place.m_scoreGame = m_backup[0];
			m_backup.Clear ();
		}
		
		private void draw ()
		{			
		}
		private void restore ()
		{
		}
		private bool checkBeat ()
		{
			int h = m_field.cardCount () / m_convention.m_placeCount;
			for (int i = 0; i < h; i++) {
				// a is m_current's card in row i. With seats played in order from the leader,
				// m_current's column is m_phase + (m_current − m_next) mod placeCount. For
				// example, 3 seats, current 0, mover 1 and phase 1 give column 0. b is the card
				// just played.
				LGMCard a = m_field.cardAt ((m_current - m_next + m_phase + m_convention.m_placeCount) % m_convention.m_placeCount
					+ i * m_convention.m_placeCount);
				LGMCard b = m_field.cardAt (m_phase + i * m_convention.m_placeCount);
				// b must beat a in every row. A non-trump card must be the same suit as a and not
				// lower; a trump card beats any non-trump and loses only to a higher trump.
				if ((b.m_suit != m_trump.m_suit && (buraValue (b.m_value) < buraValue (a.m_value) || b.m_suit != a.m_suit)) || (b.m_suit == m_trump.m_suit
					&& buraValue (b.m_value) < buraValue (a.m_value) && a.m_suit == m_trump.m_suit)) {
					return false;
				}
			}
			return true;
		}

		protected int pointValue (int pieceValue)
		{
			// Id 0 is a gap and scores 0.
			if (pieceValue == 0) {
				return 0;
			}
			// Points depend on (id − 1) mod 13: 8 gives 10, 12 gives 11, 9 to 11 give 2 to 4, and
			// anything else 0. For example, id 22 gives a = 8, so 10 points, and id 11 gives a =
			// 10, so 3 points.
			int a = (pieceValue - 1) % 13;
			return (a == 8) ? 10 :
			(a == 12) ? 11 :
			(a > 8) ? a - 7 : 0;
		}
		protected int buraValue (LGCardValue pieceValue)
		{
			// Ranks 10 and A above the enum's own order, matching the order set in onCreate.
			return (pieceValue == LGCardValue.LGCardValue10) ? 14 :
			(pieceValue == LGCardValue.LGCardValueA) ? 15 : (int)pieceValue;
		}
	}
}
