/*
 * Moves every card under the deck to one player's target, one card after another, and reports a
 * point value for each card to the GUI. After the last card, the server starts the next round by
 * RPC.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class GameDeckController : NetworkBehaviour {
	
	public Transform players;
	public Transform endTargets;
	
	private GameCardController[] cardsOnDeck;
	
	private float counter;
			
	/// <summary>
	/// Gets the cards from deck
	/// </summary>
	public void DeliverCardsToSlot( int player ) {
		
		// A snapshot of the cards under the deck at call time.
		cardsOnDeck = GetComponentsInChildren<GameCardController>();
		
		StartCoroutine( AddCardsToPlayer( player ) );
	}
	
	public GUIController guiController;
	
	/// <summary>
	/// Each move waits for the previous one to finish.
	/// </summary>
	private IEnumerator AddCardsToPlayer (int player) {
		for (var i = 0; i < cardsOnDeck.Length; i++) {
			yield return StartCoroutine(AddCard (player, cardsOnDeck[i].transform));
		}
		LocalGameController gc = FindObjectOfType<LocalGameController>();
		if (isServer) {
			gc.CallRpcNextRound(player, GameSlotController.instance.cardCount, gc.playerCount);
		}
	}
		
	public IEnumerator AddCard( int player, Transform card ) {
		GameCardController cc = card.GetComponent<GameCardController>();
		yield return StartCoroutine( cc.Move( card, endTargets.GetChild( player ) ) );
		// Points are reduced to a small value: 115 becomes 15 and then 5, 110 becomes 10, and 7
		// becomes 0.
		int points = LocalGameController.instance.CharToPoints( card.name );
		if (points >= 100) {
			points -= 100;
		}
		if (points < 10) {
			points = 0;
		}
		if (points > 10) {
			points -= 10;
		}
		guiController.SetPoints(player, points);
	}

    void UNetVersion()
    {
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
