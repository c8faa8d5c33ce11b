/*
 * Drives the computer-controlled seats in a card game. MakeTurn is the entry point. If cards lie
 * on the desktop, the bot tries to beat the previous seat's cards through GetCardsFromHands;
 * otherwise it leads with the easy or hard strategy chosen by GameGUI's mode. Every chosen card is
 * played through BotTurn. MakeTurn rebuilds the per-turn fields selectPlayer, selected,
 * playerCards, passed and winner, and the helpers read them, so they must run after it. The pass
 * count carries across turns until Init runs or a new turn starts.
 */
using System.Collections;
using UnityEngine;

public class BotController : MonoBehaviour
{
	public static BotController instance;
	public Transform players;
	public Transform desktop;

	private TouchControls tc;

	private Transform[] cardsOnDeck;

	private LocalGameController gc;
	private Transform selectPlayer;
	/// <summary>
	/// Marks hand cards already picked this turn, so one card never answers two desktop cards.
	/// </summary>
	private bool[] selected;
	private bool passed;
	private int winner;
	[HideInInspector]
	public int pass;

	/// <summary>
	/// Suit and points of each hand card, indexed like the children of selectPlayer.
	/// </summary>
	private cardStruct[] playerCards;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		tc = Camera.main.GetComponent<TouchControls>();
		gc = FindObjectOfType<LocalGameController>();
	}

	#region Connection
	private void OnEnable()
	{
		LocalGameController.InitAll += Init;
	}

	private void OnDisable()
	{
		LocalGameController.InitAll -= Init;
	}

	/// <summary>
	/// Subscribed to LocalGameController.InitAll; it cancels pending bot coroutines and clears the
	/// pass count.
	/// </summary>
	private void Init()
	{
		StopAllCoroutines();
		pass = 0;
	}
	#endregion

	public void SetupTargets(int numOfPlayers)
	{
		// Seat 0 is skipped; seats 1 to numOfPlayers-1 get a random name and icon, with the flag
		// true only for seat 1.
		for (int i = 1; i < numOfPlayers; i++)
		{
			AvatarSetup AS = players.GetChild(i).GetComponent<AvatarSetup>();
			AS.SetPositionAvatar();
			
			string newName = string.Empty;
			Sprite iconAvatar = null;
			// Random names
			if (i == 1)
				BotNames.instance.GetRandomName(ref newName, ref iconAvatar, true);
			else
				BotNames.instance.GetRandomName(ref newName, ref iconAvatar, false);

			AS.SetName(newName);
			AS.SetIcon(iconAvatar);
		}
	}

	public void MakeTurn(int player)
	{
		if (gc.newTurn)
		{
			TouchControls.instance.firstTurn = false;
			pass = 0;
		}
		tc.cardCountOtherPlayer = 0;
		winner = player;
		passed = false;
		selectPlayer = players.GetChild(player);
		// Sized to the hand so the pickers can mark cards by child index.
		selected = new bool[selectPlayer.childCount];

		GameCardController[] cards = desktop.GetComponentsInChildren<GameCardController>();
		if (cards.Length > 0)
		{
			// Cards on the desktop mean the bot must answer, so pending lead coroutines are
			// cancelled first.
			StopAllCoroutines();
			GetCardsOnDesktop(player);
		}
		else
		{
			if (GameGUI.instance.currentMode == 0)
				StartCoroutine(CheckForSuitEasyMode());
			else
				StartCoroutine(CheckForSuitHardMode());
		}
	}

	#region Getting cards
	private void GetCardsOnDesktop(int curPlayer)
	{
		// Seat distance from the starting player, wrapped around the table; for example,
		// startPlayer 1 and curPlayer 3 give 2, and curPlayer 0 with 4 players gives 3. It is then
		// moved back one seat and by pass to find which slot group to beat.
		int p = curPlayer > tc.startPlayer ? curPlayer - tc.startPlayer : curPlayer + gc.playerCount - tc.startPlayer;

		if (p != 0)
			p -= 1;

		// поправка на количество пасов прошедших после карты, которую собираемся побить
		p -= pass;

		// Get last 'n' cards on desktop
		cardsOnDeck = new Transform[GameSlotController.instance.cardCount];
		playerCards = new cardStruct[selectPlayer.childCount];
		GetCardsPreviousPlayer(p);

		// Get player's cards on hands
		GetCardsPointsCurrentPlayer();

		Transform[] matchCards = new Transform[GameSlotController.instance.cardCount];
		int[] foeCards = new int[GameSlotController.instance.cardCount];

		for (int j = 0; j < GameSlotController.instance.cardCount; j++)
		{
			foeCards[j] = LocalGameController.instance.CharToPoints(cardsOnDeck[j].name);

			// get matching suit
			string[] matchTest = cardsOnDeck[j].name.Split('_');
			// The part of a card name after the first '_' is its suit.
			matchCards[j] = GetCardsFromHands(foeCards[j], matchTest[1]);

			// One unbeatable card turns the whole answer into a pass.
			if (passed)
				break;
		}
		if (passed)
		{
			print("Player " + curPlayer + " passed");
			// On a pass, earlier picks are dropped and the lowest hand cards are thrown instead,
			// one per desktop card, and disabled.
			System.Array.Clear(selected, 0, selectPlayer.childCount);
			for (int j = 0; j < GameSlotController.instance.cardCount; j++)
			{
				matchCards[j] = DropSmallCards();
				matchCards[j].GetComponent<GameCardController>().DisableCard(true);
			}
			// The winner moves back pass seats, wrapping around; for example, curPlayer 1, pass 2
			// and 4 players give 3.
			winner = curPlayer - pass;
			if (winner < 0)
				winner = gc.playerCount + winner;
		}
		else
		{
			// A successful beat uses up one recorded pass.
			if (pass > 0)
				pass--;
		}
		for (int j = 0; j < GameSlotController.instance.cardCount; j++)
		{
			// Each card gets its own coroutine, so all of them play after the same 2 second delay.
			StartCoroutine(Turn(matchCards[j], j));
		}
		gc.Networkwinner = winner;
	}

	private void GetCardsPreviousPlayer(int p)
	{
		int j = 0;
		// Each seat owns four consecutive desktop slots; the top card of each occupied slot is
		// collected in order.
		for (int i = p * 4; i < p * 4 + 4; i++)
		{
			Transform t = desktop.GetChild(i);
			if (t.childCount != 0)
			{
				cardsOnDeck[j] = t.GetChild(0);
				j++;
			}
		}
	}

	private void GetCardsPointsCurrentPlayer()
	{
		if (selectPlayer.childCount == 0)
			return;

		// Current player
		for (int i = 0; i < selectPlayer.childCount; i++)
		{
			string[] testCard = selectPlayer.GetChild(i).name.Split('_');
			playerCards[i].suit = testCard[1];
			playerCards[i].nominal = LocalGameController.instance.CharToPoints(selectPlayer.GetChild(i).name);
		}
	}

	/// <summary>
	/// First picks the lowest card of the matching suit above nom. Failing that, it ignores suit
	/// and keeps the highest unselected card above both nom and 100. The pick is marked selected.
	/// If nothing qualifies, it sets passed, raises pass once per turn and returns null.
	/// </summary>
	private Transform GetCardsFromHands(int nom, string suit)
	{
		int index = -1;
		int min = 200;
		for (int i = 0; i < selectPlayer.childCount; i++)
		{
			if (playerCards[i].nominal > nom &&
			   playerCards[i].nominal < min &&
			   !selected[i]
			   && playerCards[i].suit == suit)
			{
				min = playerCards[i].nominal;
				index = i;
			}
		}
		if (index != -1)
			selected[index] = true;

		min = 100;
		if (index == -1)
		{
			for (int i = 0; i < selectPlayer.childCount; i++)
			{
				if (playerCards[i].nominal > nom &&
				   playerCards[i].nominal > min && !selected[i])
				{
					min = playerCards[i].nominal;
					index = i;
				}
			}
		}
		if (index != -1)
			selected[index] = true;

		if (index == -1)
		{
			if (!passed)
			{
				passed = true;
				pass++;
			}
			return null;
		}
		return selectPlayer.GetChild(index);
	}

	/// <summary>
	/// Returns the lowest unselected hand card and marks it selected; on a tie the first one is
	/// kept.
	/// </summary>
	private Transform DropSmallCards()
	{
		int index = -1;
		int min = 200;
		for (int i = 0; i < selectPlayer.childCount; i++)
		{
			if (playerCards[i].nominal < min && !selected[i])
			{
				min = playerCards[i].nominal;
				index = i;
			}
		}
		selected[index] = true;

		return selectPlayer.GetChild(index);
	}

	public struct cardStruct
	{
		public string suit;
		public int nominal;

		public cardStruct(string s, int n)
		{
			suit = s;
			nominal = n;
		}
	}
	#endregion

	#region Turn
	private IEnumerator Turn(Transform card, int cardNum)
	{
		print("BOT START TURN");
		yield return new WaitForSeconds(2.0f);
		LocalGameController.instance.CallRpcResetPlayersCombination();

		BotTurn(card);
	}
	#endregion

	#region Smart moves
	private IEnumerator CheckForSuitHardMode()
	{
		if (selectPlayer.childCount == 0)
			yield break;

		GameCombinationCheck GCC = selectPlayer.GetComponent<GameCombinationCheck>();
		string[] mSuit = new string[4] { "0_Diamond", "0_Spade", "0_Heart", "0_Club" };
		for (int i = 0; i < mSuit.Length; i++)
		{
			int[] arr;
			GCC.GetSameSuitCards(mSuit[i], out arr);
			// The first suit with a result is led, with cards played from the last index down
			// every 0.5 s, stopping once newTurn is cleared; later suits are not tried.
			if (arr != null)
			{
				TouchControls.instance.CmdSetPlayerSuitCount(arr.Length);
				for (int j = arr.Length - 1; j >= 0; j--)
				{
					Transform card = selectPlayer.GetChild(arr[j]);
					if (LocalGameController.instance.newTurn)
						BotTurn(card);
					else
						yield break;
					yield return new WaitForSeconds(0.5f);
				}
				yield break;
			}
		}

		// if haven't found
		StartCoroutine(GetRandomCard());
	}

	private IEnumerator CheckForSuitEasyMode()
	{
		if (selectPlayer.childCount == 0)
			yield break;

		// Leads the lowest-point card; on a tie the earliest child is kept.
		int min = 1000;
		int crd = 0;

		playerCards = new cardStruct[selectPlayer.childCount];
		GetCardsPointsCurrentPlayer();
		for (int i = 0; i < playerCards.Length; i++)
		{
			if (playerCards[i].nominal < min)
			{
				min = playerCards[i].nominal;
				crd = i;
			}
		}
		Transform card = selectPlayer.GetChild(crd);
		BotTurn(card);
	}

	private IEnumerator GetRandomCard()
	{
		int rand = Random.Range(0, selectPlayer.childCount);

		Transform card = selectPlayer.GetChild(rand);
		yield return new WaitForSeconds(1.0f);
		BotTurn(card);
	}
	#endregion

	private void BotTurn(Transform botCard)
	{
		LocalGameController.instance.CallRpcResetPlayersCombination();
		tc.CallRpcCardMove(botCard.gameObject);
	}
}
