/*
 * Detects card combinations in the hand held as this object's children and drops them over the
 * network. Card names are split on '_' and the second part is read as the suit.
 * CheckForCombinations runs a suit check and then a value check, sets the shared combination code
 * and the button text, and points the shared button's delegate at DropCombination; CheckMAX can
 * instead point it at DropMax for a group of same-suit cards. A drop detaches cards and sends each
 * through CallCmdDrop, whose server-side handler has every client move the card into a free slot.
 * Init must run before any drop, since it fills playerNum, the button and the texts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Needs a NetworkIdentity on the same object, because every command and RPC below is addressed by
/// its netId.
/// </summary>
public class GameCombinationCheck : NetworkBehaviour {
	
	/// <summary>
	/// Signature of the action the shared combination button runs; the instance swaps it between
	/// DropCombination and DropMax.
	/// </summary>
	public delegate void DropButton();
	
	[HideInInspector]
	public string selectedSuit;
	[HideInInspector]
	public int selectedSuitCount = 0;
	[HideInInspector]
	public int combination;
	/// <summary>
	/// Name of the one card that stays in the hand when combination 3 is dropped.
	/// </summary>
	private string excludeCard;
	/// <summary>
	/// Zero-based player index parsed from the object name, so a name ending in "_2" gives 1.
	/// </summary>
	private int playerNum;
	
	/// text for button
	private string tBura;
	/// <summary>
	/// These texts are filled by ChangeLanguage; tBura is also the idle text that ResetCombination
	/// puts back on the button.
	/// </summary>
	private string tMoscow;
	private string t4Ends;
	private string tYoung;
	private string tMax;
	
	///Button which use for drop combinations
	public Button bCombination;
	[HideInInspector]
	public bool startTimer;
	
	public bool dropped = false;
	/// <summary>
	/// Run by the button listener added in Init, so it stays null until Init has assigned it.
	/// </summary>
	public DropButton buttonCommand;
	
	/// <summary>
	/// Cards picked by CheckMAX and dropped by DropMax.
	/// </summary>
	private List<Transform> sameCards;

	/// <summary>
	/// Ids sent with each command or RPC message, assigned in the static constructor; the sender
	/// and the receiver must hold the same values.
	/// </summary>
	private static int kCmdCmdReassignTurn;
	private static int kCmdCmdMoveSlots;
	private static int kCmdCmdMoveSlotsMultiple;
	private static int kRpcRpcMoveSlots;
	private static int kRpcRpcMoveSlotsMultiple;
	private static int kCmdCmdDrop;
	private static int kRpcRpcDropCards;
	
	/// <summary>
	/// Both events lead to the same reset; OnDisable removes the handlers so a disabled instance is
	/// no longer called.
	/// </summary>
	private void OnEnable () {
		LocalGameController.Reset += Reset;
		LocalGameController.InitAll += Reset;
	}
	
	private void OnDisable() {
		LocalGameController.Reset -= Reset;
		LocalGameController.InitAll -= Reset;	
	}
	
	/// <summary>
	/// Clears the code before the button reset; with false, the hand's cardCount is left untouched.
	/// </summary>
	private void Reset() {
		combination = 0;
		ResetCombination( false );
	}
	
	/// <summary>
	/// Must run once before any check or drop.
	/// </summary>
	public void Init () {
		buttonCommand = DropCombination;
		string[] buf = gameObject.name.Split( '_' );
		// Throws if the name has no '_' followed by an integer.
		playerNum = int.Parse( buf[1] )-1;
		// Throws if no object in the scene carries the tag.
		bCombination = GameObject.FindGameObjectWithTag( "ButtonCombine" ).GetComponent<Button>();
		// The lambda reads buttonCommand at click time, so later swaps of the delegate take effect
		// without adding new listeners.
		bCombination.onClick.AddListener( () => {
			buttonCommand();
		} );
		// Russian uses "ru"; every other system language falls back to "en".
		string lang = "en";
		if ( Application.systemLanguage == SystemLanguage.Russian )
			lang = "ru";
		ChangeLanguage( lang );
	}
	
	/// <summary>
	/// The text already shown on the button only changes at the next SetButtonText, SetMaxButton or
	/// ResetCombination.
	/// </summary>
	public void ChangeLanguage( string lang ) {
		tBura = GameLocalization.SwitchLang( "Menu", "tBura", lang );
		tMoscow = GameLocalization.SwitchLang( "Menu", "tMoscow", lang );
		t4Ends = GameLocalization.SwitchLang( "Menu", "t4Ends", lang );
		tYoung = GameLocalization.SwitchLang( "Menu", "tYoung", lang );
		tMax = GameLocalization.SwitchLang( "Menu", "tMax", lang );
	}
	
	/// <summary>
	/// Counts the given card plus the hand cards of its suit. The count starts at 1 and skips a
	/// child with exactly that name, so the card is counted once whether or not it is in the hand.
	/// Example: "x_Heart" with two other hearts in hand returns 3.
	/// </summary>
	public int CheckPlayerCards( string suit ) {
		string[] bufSuit = suit.Split( '_' );
		selectedSuit = bufSuit[1];
		int cnt = 1;
		for( int i = 0; i < transform.childCount; i++ ) {
			if ( transform.GetChild( i ).name == suit )
				continue;
			string[] bufChild = transform.GetChild( i ).name.Split( '_' );
			if ( bufChild[1] == selectedSuit )
				cnt++;
		}
		selectedSuitCount = cnt;
		print( "cnt: " + cnt );
		return cnt;
	}
	
	/// <summary>
	/// Gives the child indices of the other hand cards of the given card's suit, or null unless at
	/// least two are found. The indices are gathered in a buffer the size of the hand and then
	/// copied into an array of exact length. Example: hearts at children 0 and 3 give [0, 3]; a
	/// single heart gives null.
	/// </summary>
	public void GetSameSuitCards( string suit, out int[] result ) {
		string[] bufSuit = suit.Split( '_' );
		int[] finder = new int[transform.childCount];
		selectedSuit = bufSuit[1];
		int currentFree = 0;
		for( int i = 0; i < transform.childCount; i++ ) {
			if ( transform.GetChild( i ).name == suit )
				continue;
			string[] bufChild = transform.GetChild( i ).name.Split( '_' );
			if ( bufChild[1] == selectedSuit ) {
				finder[currentFree] = i;
				currentFree++;
			}
		}
		if (currentFree > 1) {
			result = new int[currentFree];
			for (int i = 0; i < currentFree; i++) {
				result[i] = finder[i];
			}
		} else {
			result = null;
		}
	}
	
	/// <summary>
	/// Both checks always run, and each may write the combination code and the button text. The
	/// value check runs second, so its code and text win when both match; the return value is the
	/// larger of the two results.
	/// </summary>
	public int CheckForCombinations() {
		int one = CombineCheckSuit();
		int two = CombineCheckValue();
		
        int result = one > two ? one : two;
		dropped = false;
		if ( result > 0 ) {
			buttonCommand = DropCombination;
			// In networked games this also enables the button explicitly and sets the timer flag.
			if( !GameGUI.localGame ) {
				bCombination.interactable = true;
				buttonCommand = DropCombination;
				startTimer = true;
			}
		}

		return( result );
    }
	
	/// <summary>
	/// Counts how many cards from the first child onward share its suit, stopping at the first
	/// different suit, so the order of the hand matters: Heart, Heart, Spade, Heart gives 2.
	/// Exactly four is a match. An empty hand throws at GetChild(0).
	/// </summary>
	private int CombineCheckSuit() {
		string[] buf = transform.GetChild( 0 ).name.Split( '_' );
		string curSuit = buf[1];
		int suitCounter = 1;
		for( int i = 1; i < transform.childCount; i++ ) {
			buf = transform.GetChild( i ).name.Split( '_' );
			if ( buf[1] == curSuit )
				suitCounter++;
			else
				break;
		}
		if ( suitCounter == 4 ) {
			// trumpCard is compared with the suit part of a name, so it must hold a suit string.
			if ( curSuit == LocalGameController.instance.trumpCard ) {
				SetButtonText( tBura );
				combination = 1;
			} else {
				SetButtonText( tYoung );
				combination = 2;
			}
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Tallies cards whose CharToPoints value is 20 or 120 into valOne and 21 or 121 into valTwo.
	/// With three of the second kind it returns the combination field, set to 3 only if some card's
	/// suit equals the trump suit. With four of either kind it sets 4 and returns 1.
	/// </summary>
	private int CombineCheckValue() {
		int valOne = 0;
		int valTwo = 0;
		for( int i = 0; i < transform.childCount; i++ ) {
            int num = LocalGameController.instance.CharToPoints( transform.GetChild( i ).name );
			if ( num == 20 || num == 120)
				valOne ++;
			if ( num == 21 || num == 121)
            	valTwo ++;
        }
        if ( valTwo == 3 ) {
			for( int i = 0; i < transform.childCount; i++ ) {
				int num = LocalGameController.instance.CharToPoints( transform.GetChild( i ).name );
				// When several cards qualify, the last one in child order is kept.
				if ( num != 21 && num != 121 )
					excludeCard = transform.GetChild( i ).name;
				string[] buf = transform.GetChild( i ).name.Split( '_' );
				if ( buf[1] == LocalGameController.instance.trumpCard ) {
					SetButtonText( tMoscow );
					combination = 3;
				}
			}
			return combination;
		}
		if ( valOne == 4 || valTwo == 4 ) {
			SetButtonText( t4Ends );
			combination = 4;
			return 1;
		}
		return 0;
	}
	
	/// <summary>
	/// Runs only when no combination is set. It groups the hand by the four suit names and ignores
	/// any other suit string. If two or more suits hold exactly two cards, it offers nothing.
	/// Otherwise the first suit, in the order Spade, Club, Diamond, Heart, with more than one card
	/// becomes sameCards. Example: 2 Spade, 1 Club, 1 Heart offers the spades; 2 Spade and 2 Heart
	/// offer nothing.
	/// </summary>
	public void CheckMAX() {
		if ( combination != 0 )
			return;

		List<Transform>[] allLists = new List<Transform>[4];

		for( int j = 0; j < allLists.Length; j++ ) {
            allLists[j] = new List<Transform>();
        }

		for( int i = 0; i < transform.childCount; i++ ) {
			string[] bufSuit = transform.GetChild( i ).name.Split( '_' );
			switch( bufSuit[1] ) {
			case "Spade":
                allLists[0].Add( transform.GetChild( i ) );
                break;
			case "Club":
                allLists[1].Add( transform.GetChild( i ) );
                break;
			case "Diamond":
                allLists[2].Add( transform.GetChild( i ) );
                break;
			case "Heart":
                allLists[3].Add( transform.GetChild( i ) );
                break;
			}
		}
		bool flag = false;
		for( int i = 0; i < allLists.Length; i++ ) {
			if ( allLists[i].Count == 2 ) {
				if ( flag == false ) {
					flag = true;
				} else {
					return;
				}
			}
		}
		for( int i = 0; i < allLists.Length; i++ ) {
			if ( allLists[i].Count > 1 ) {
				sameCards = new List<Transform>();
				foreach ( Transform tr in allLists[i] ) {
					sameCards.Add( tr );
				}
				SetMaxButton();
				return;
			}
		}
	}
	
	/// <summary>
	/// Unlike SetButtonText, this leaves startTimer unchanged and assumes the button exists.
	/// </summary>
	private void SetMaxButton () {
		buttonCommand = DropMax;
		bCombination.transform.GetChild( 0 ).GetComponent<Text>().text = tMax;
		bCombination.interactable = true;
	}
	
	private void DropMax () {
		// Clearing the parent takes each card out of the hand's children before the drop command
		// is sent.
		foreach( Transform aim in sameCards ) {
			aim.parent = null;
			CallCmdDrop( aim.gameObject );
		}
		// Slots are shifted by the number of cards dropped, the same number later handed to
		// TouchControls.
		CallCmdMoveSlotsMultiple( sameCards.Count );
		if( bCombination != null )
			gameObject.GetComponent<GameHandController>().RepositionAllCards();
		
		LocalGameController.instance.CallCmdResetPlayersCombination();
		ResetCombination( true );
		TouchControls.instance.NetworksuitCount = sameCards.Count;
	}
	
	/// <summary>
	/// startTimer is set even when there is no button.
	/// </summary>
	public void SetButtonText(string textString) {
		startTimer = true;
		if ( bCombination != null ) {
			print( "SET TEXT :" + textString );
			Text btnText = bCombination.transform.GetChild(0).GetComponent<Text>();
			btnText.text = textString;
			bCombination.interactable = true;
		}
	}
	
	/// <summary>
	/// Drops the whole hand and clears any pending combination first.
	/// </summary>
	public void FastDrop() {
		print("FAST DROP");
		combination = 0;
		ResetCombination( true );
		
		LocalGameController.instance.NetworknewTurn = false;
		// Only the host broadcasts the reset to clients.
		if ( isServer )
			LocalGameController.instance.CallRpcResetPlayersCombination();
		
		// The count is taken before the loop because each detach shrinks childCount; child 0 is
		// always the next remaining card.
		int num = transform.childCount;
		for( int i = 0; i < num; i++ ) {
			GameObject tmp = transform.GetChild( 0 ).gameObject;
			tmp.transform.parent = null;
			CallCmdDrop( tmp );
		}
	}
	
	/// <summary>
	/// Drops the cards of the current combination, hands the turn to this player and clears the
	/// code. fuckNum ends up as the number of cards dropped, or 0 when the code matches no branch.
	/// </summary>
	public void DropCombination() {
		int fuckNum = 0;
		Debug.Log( "Drop: " + playerNum + ", " + combination );
		// In local games the index is parsed from the name again at each drop.
		if ( GameGUI.localGame ) {
			string[] buf = gameObject.name.Split( '_' );
			playerNum = int.Parse( buf[1] )-1;
		}
		// This runs while combination still holds its code, so the hand's cardCount receives that
		// code when the button is enabled.
		ResetCombination( true );
		TouchControls.instance.NetworkstartPlayer = playerNum;
		if ( combination == 1 || combination == 2 || combination == 4 || combination == 5) {
			LocalGameController.instance.NetworknewTurn = false;
			if( startTimer )
				CallCmdMoveSlots( 3 );
			// Takes child 0 each time, so the first four cards in hand order are dropped.
			for (int i = 0;i < 4;i++) {
				GameObject tmp = transform.GetChild( 0 ).gameObject;
				tmp.transform.parent = null;
				CallCmdDrop( tmp );
			}
			selectedSuitCount = 0;
			fuckNum = 4;
		}
		if ( combination == 3 ) {
			if( startTimer )
				CallCmdMoveSlots( 2 );
			int c = 0;
			// The excluded card is skipped by advancing c, so three cards are dropped. Example:
			// with A, X, B, C and X excluded, A is dropped, X is skipped, then B and C are
			// dropped.
			for (int i = 0;i < 4;i++) {
				GameObject tmp = transform.GetChild( c ).gameObject;
				print( "card name: " + tmp.name );
				if ( tmp.name == excludeCard ) {
					print( "excludeCard 2: " + excludeCard );
					c++;
					continue;
				}
				tmp.transform.parent = null;
				CallCmdDrop( tmp );
			}
			selectedSuitCount = 0;
			fuckNum = 3;
		}
		LocalGameController.instance.Networkwinner = playerNum;
		LocalGameController.instance.NetworknewTurn = false;
		LocalGameController.instance.CallCmdResetPlayersCombination();
		CallCmdReassignTurn( playerNum, fuckNum );
		if( bCombination != null )
			gameObject.GetComponent<GameHandController>().RepositionAllCards();
		// Cleared last, because ResetCombination above still read the code.
		combination = 0;
	}
	
	[Command]
	private void CmdReassignTurn( int s, int n ) {
		// Sends GameLogic the starting player and the number of cards dropped.
		if ( isServer ) {
			GameLogic.instance.CallRpcReassignTurn( s, n );
		}
	}
	
	[Command]
	private void CmdMoveSlots( int n ) {
		CallRpcMoveSlots( n );
	}
	
	[Command]
	private void CmdMoveSlotsMultiple( int n ) {
		CallRpcMoveSlotsMultiple( n );
	}
	
	[ClientRpc]
	private void RpcMoveSlots( int n ) {
		// Runs the two-argument MoveSlots as a coroutine on each client.
		StartCoroutine( GameSlotController.instance.MoveSlots( n, true ) );
	}
	
	[ClientRpc]
	private void RpcMoveSlotsMultiple( int n ) {
		// Calls the single-argument MoveSlots directly instead of starting a coroutine.
		GameSlotController.instance.MoveSlots( n );
	}
	
	[Command]
	private void CmdDrop( GameObject obj ) {
		CallRpcDropCards( obj );
	}
	
	[ClientRpc]
	private void RpcDropCards( GameObject card ) {
		int i = GameSlotController.instance.GetFreeSlot();
		Transform target = TouchControls.instance.targets.GetChild( i );
		card.transform.parent = target;
		card.GetComponent<GameCardController>().MoveCard( TouchControls.instance.targets.GetChild( i ) );
	}
	
	/// <summary>
	/// Acts only while the button exists and is enabled. It optionally copies the combination code
	/// into the hand's cardCount, cancels the bot turn, restores the idle text, disables the button
	/// and points the delegate back at DropCombination.
	/// </summary>
	public void ResetCombination(bool state) {
		if( (bCombination) != null && bCombination.interactable ) {
			if ( state )
				gameObject.GetComponent<GameHandController>().cardCount = combination;
			LocalGameController.instance.CancelBotTurn();
			Text btnText = bCombination.transform.GetChild( 0 ).GetComponent<Text>();
			btnText.text = tBura;
			bCombination.interactable = false;
			buttonCommand = DropCombination;
		}
	}

    void UNetVersion()
    {
    }

    /// <summary>
    /// Server-side handler for an incoming command message; it reads the arguments in the order the
    /// matching Call method writes them and casts packed unsigned values back to int.
    /// </summary>
    protected static void InvokeCmdCmdReassignTurn(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdReassignTurn called on client.");
            return;
        }
        ((GameCombinationCheck)obj).CmdReassignTurn((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdMoveSlots(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMoveSlots called on client.");
            return;
        }
        ((GameCombinationCheck)obj).CmdMoveSlots((int)reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdMoveSlotsMultiple(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMoveSlotsMultiple called on client.");
            return;
        }
        ((GameCombinationCheck)obj).CmdMoveSlotsMultiple((int)reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdDrop(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDrop called on client.");
            return;
        }
        ((GameCombinationCheck)obj).CmdDrop(reader.ReadGameObject());
    }

    /// <summary>
    /// Runs the command in place on a host; on a pure client it writes a header, the command id,
    /// this netId and the arguments, then sends the message on channel 0.
    /// </summary>
    public void CallCmdReassignTurn(int s, int n)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdReassignTurn called on server.");
            return;
        }

        if (isServer)
        {
            CmdReassignTurn(s,n);
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)((ushort)5));
        networkWriter.WritePackedUInt32((uint)kCmdCmdReassignTurn);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)s);
        networkWriter.WritePackedUInt32((uint)n);
        SendCommandInternal(networkWriter, 0, "CmdReassignTurn");
    }

    /// <summary>
    /// Same routing as CallCmdReassignTurn, carrying one slot count.
    /// </summary>
    public void CallCmdMoveSlots(int n)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMoveSlots called on server.");
            return;
        }

        if (isServer)
        {
            CmdMoveSlots(n);
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)((ushort)5));
        networkWriter.WritePackedUInt32((uint)kCmdCmdMoveSlots);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)n);
        SendCommandInternal(networkWriter, 0, "CmdMoveSlots");
    }

    /// <summary>
    /// Same routing, for the slot shift used by DropMax.
    /// </summary>
    public void CallCmdMoveSlotsMultiple(int n)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMoveSlotsMultiple called on server.");
            return;
        }

        if (isServer)
        {
            CmdMoveSlotsMultiple(n);
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)((ushort)5));
        networkWriter.WritePackedUInt32((uint)kCmdCmdMoveSlotsMultiple);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)n);
        SendCommandInternal(networkWriter, 0, "CmdMoveSlotsMultiple");
    }

    /// <summary>
    /// Same routing; the card is written as a GameObject reference, so it must be known on the
    /// network.
    /// </summary>
    public void CallCmdDrop(GameObject obj)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDrop called on server.");
            return;
        }

        if (isServer)
        {
            CmdDrop(obj);
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)((ushort)5));
        networkWriter.WritePackedUInt32((uint)kCmdCmdDrop);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(obj);
        SendCommandInternal(networkWriter, 0, "CmdDrop");
    }

    /// <summary>
    /// Client-side handler that reads the slot count of an RPC message.
    /// </summary>
    protected static void InvokeRpcRpcMoveSlots(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMoveSlots called on server.");
            return;
        }
        ((GameCombinationCheck)obj).RpcMoveSlots((int)reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcMoveSlotsMultiple(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMoveSlotsMultiple called on server.");
            return;
        }
        ((GameCombinationCheck)obj).RpcMoveSlotsMultiple((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Resolves the card reference on the client before moving it.
    /// </summary>
    protected static void InvokeRpcRpcDropCards(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDropCards called on server.");
            return;
        }
        ((GameCombinationCheck)obj).RpcDropCards(reader.ReadGameObject());
    }

    /// <summary>
    /// Only an active server may broadcast; the message carries the RPC id, this netId and the
    /// count.
    /// </summary>
    public void CallRpcMoveSlots(int n)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMoveSlots called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)((ushort)2));
        networkWriter.WritePackedUInt32((uint)kRpcRpcMoveSlots);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)n);
        SendRPCInternal(networkWriter, 0, "RpcMoveSlots");
    }

    public void CallRpcMoveSlotsMultiple(int n)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMoveSlotsMultiple called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)((ushort)2));
        networkWriter.WritePackedUInt32((uint)kRpcRpcMoveSlotsMultiple);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)n);
        SendRPCInternal(networkWriter, 0, "RpcMoveSlotsMultiple");
    }

    /// <summary>
    /// Broadcasts one card move to every client.
    /// </summary>
    public void CallRpcDropCards(GameObject card)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDropCards called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)((ushort)2));
        networkWriter.WritePackedUInt32((uint)kRpcRpcDropCards);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(card);
        SendRPCInternal(networkWriter, 0, "RpcDropCards");
    }

    /// <summary>
    /// Links each id to its handler so that incoming messages reach the right method; both sides
    /// must register the same ids.
    /// </summary>
    static GameCombinationCheck()
    {
        kCmdCmdReassignTurn = 1811333642;
        NetworkBehaviour.RegisterCommandDelegate(typeof(GameCombinationCheck), kCmdCmdReassignTurn, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdReassignTurn));
        kCmdCmdMoveSlots = -1362880711;
        NetworkBehaviour.RegisterCommandDelegate(typeof(GameCombinationCheck), kCmdCmdMoveSlots, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdMoveSlots));
        kCmdCmdMoveSlotsMultiple = -20129687;
        NetworkBehaviour.RegisterCommandDelegate(typeof(GameCombinationCheck), kCmdCmdMoveSlotsMultiple, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdMoveSlotsMultiple));
        kCmdCmdDrop = 523443066;
        NetworkBehaviour.RegisterCommandDelegate(typeof(GameCombinationCheck), kCmdCmdDrop, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDrop));
        kRpcRpcMoveSlots = 1339155491;
        NetworkBehaviour.RegisterRpcDelegate(typeof(GameCombinationCheck), kRpcRpcMoveSlots, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcMoveSlots));
        kRpcRpcMoveSlotsMultiple = 1373379411;
        NetworkBehaviour.RegisterRpcDelegate(typeof(GameCombinationCheck), kRpcRpcMoveSlotsMultiple, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcMoveSlotsMultiple));
        kRpcRpcDropCards = -257899277;
        NetworkBehaviour.RegisterRpcDelegate(typeof(GameCombinationCheck), kRpcRpcDropCards, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcDropCards));
        NetworkCRC.RegisterBehaviour("GameCombinationCheck", 0);
    }

    /// <summary>
    /// No state is synchronized here; all traffic goes through the commands and RPCs above.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
