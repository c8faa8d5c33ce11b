/*
 * Lays out the cards parented to this object in a row centred on its position, stepping deltaPos
 * apart along x when the object sits at x = 0 and along z otherwise. Each card is raised by
 * cardThick times its child index so the cards stack. AddCard reparents one card and then
 * re-places every child, while RepositionAllCards rebuilds the layout from the current child
 * count. The player index passed to each card comes from the last character of this object's name,
 * and InitAll resets the count.
 */
using UnityEngine;
using System.Collections;

public class GameAutoPosition : MonoBehaviour, ICards {

	[HideInInspector]
	public int cardCount;

	private float cardThick = 0.01f;
	private float deltaPos = 0.4f;
	private float cardDisplace;
	private int playerNum;

	private Vector3 newPos;

	void Start(){

		string playerName = gameObject.name;
		// The name must end in a single digit or int.Parse throws; a trailing 2 gives playerNum 1.
		playerName = playerName.Substring(playerName.Length-1,1);
		playerNum = (int.Parse(playerName)-1);
	}

	private void OnEnable()
	{
		LocalGameController.InitAll += Init;
	}
	
	private void OnDisable()
	{
		LocalGameController.InitAll -= Init;
	}
	
	private void Init()
	{
		StopAllCoroutines();
		cardCount = 0;
	}

	public IEnumerator AddCard(Transform card){

		card.SetParent(transform);
		cardCount ++;

		float min = deltaPos / 2;
		// Centres the row: with 3 cards, min = 0.2 and const1 = 0.2 - 0.6 = -0.4, giving offsets
		// -0.4, 0 and 0.4.
		float const1 = min - (deltaPos * cardCount) / 2;
		
		for (int i=0; i<transform.childCount; i++)
		{

			GameCardController ctrl = transform.GetChild(i).GetComponent<GameCardController>();
			var pos =  const1 + i * deltaPos;

			if(transform.position.x == 0){
				newPos = new Vector3(transform.position.x + pos,
				                     transform.position.y + (cardThick * i),
				                     transform.position.z);
			}else{

				newPos = new Vector3(transform.position.x,
				                     transform.position.y + (cardThick * i),
				                     transform.position.z + pos);
			}

			ctrl.MoveCard(newPos, transform, playerNum);
		}
		
		yield return new WaitForSeconds(0.1f);
	}

	public void RepositionAllCards()
	{
		// Resyncs the count with the actual children, so the layout still holds after cards were
		// removed elsewhere.
		cardCount = transform.childCount;
		float min = deltaPos / 2;
		float const1 = min - (deltaPos * cardCount) / 2;

		for (int i = 0; i < cardCount; i++) {

			GameCardController ctrl = transform.GetChild(i).GetComponent<GameCardController>();
			var pos = const1 + i * deltaPos;
				
			if(transform.position.x == 0){
				newPos = new Vector3(transform.position.x + pos,
				                     transform.position.y + (cardThick * i),
				                     transform.position.z);
			}else{
				
				newPos = new Vector3(transform.position.x,
				                     transform.position.y + (cardThick * i),
				                     transform.position.z + pos);
			}

			ctrl.MoveCard(newPos, transform, playerNum);
		}
	}
}
