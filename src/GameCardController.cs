/*
 * Animates one card through coroutines that step a counter by a fixed amount each frame, so a
 * move's duration depends on frame rate. It covers moving to a player position, into a hand, onto
 * a deck, or away, and it raises or lowers a card for selection. It also tints the card's second
 * material to show it as disabled. The InitAll event puts the card back under the parent captured
 * in Start.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GameCardController : MonoBehaviour {

	private Vector3 startPos;
	private float angle;

	private Material mCard;
	private Color startColor;
	
	private bool isMoving;
	private bool isTouched;
	private bool upMove;
	private bool init;
	private bool isDown;
	private bool isUp;

	private Transform deck;

	void Start(){

		Material[] mat = GetComponent<MeshRenderer>().materials;
		mCard = mat[1];
		startColor = mCard.color;
		deck = transform.parent;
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
		transform.localScale = Vector3.one;
		// deck is the parent captured in Start, so this undoes any SetParent done by the hand or
		// Move.
		transform.SetParent(deck.transform);
		transform.localRotation = Quaternion.identity;
		DisableCard(false);
	}

	public void MovePlayerCard(Vector3 newPos, Quaternion angle)
	{
		// Clearing init makes the next ShiftCardEvent record the new resting position.
		init = false;

		if(isMoving){

			isMoving = false;
			StopAllCoroutines();
		}

	 	StartCoroutine(MoveToPlayer( newPos, angle )); 
	}
	
	public void MoveCard(Vector3 newPos, Transform target, int playerNum)
	{
		StartCoroutine(MoveToPlayerHand( newPos, target, playerNum)); 
	}

	public void MoveCard(Transform target)
	{
		StartCoroutine(MoveToDeck(target));
	}

	private IEnumerator MoveToPlayer(Vector3 newPos, Quaternion angle)
	{
		isMoving = true;
		startPos = transform.position;
		Quaternion qRotation = transform.rotation;
		
		var counter = 0f;
		// Lerp clamps t to 1, so the last step, where the counter reaches 1.2, lands exactly on
		// the target.
		while (counter <= 1f) 
		{
			counter += 0.2f;
			transform.position = Vector3.Lerp(startPos, newPos, counter);
			transform.rotation = Quaternion.Lerp(qRotation, angle, counter);
			yield return null;
		}
		
		isMoving = false;
	}

	private IEnumerator MoveToPlayerHand(Vector3 newPos, Transform target, int playerNum)
	{
		startPos = transform.position;
		angle = target.eulerAngles.y;
		float startAngle = transform.eulerAngles.y;
		var counter = 0f;

		while (counter <= 1f) 
		{
			counter += 0.15f;	
			transform.position = Vector3.Lerp(startPos, newPos, counter);
			
			float newAngle = Mathf.LerpAngle(startAngle, angle, counter);
			// The 180 on z keeps the card flipped over while it rotates to the hand's heading.
			transform.eulerAngles = new Vector3(0,newAngle,180);
			yield return null;
		}
	}

	private IEnumerator MoveToDeck(Transform target)
	{
		startPos = transform.position;
		print ("MOVE TO DECK: " + gameObject.name + " ON: " + target.name);

		// The integer overload excludes the max, so the extra spin is between -6 and 5 degrees on
		// top of a full turn.
		var randAngle = Random.Range(-6,6);
		var counter = 0f;

		while (counter <= 1f) 
		{
			counter += 0.1f;	
			transform.position = Vector3.Lerp(startPos, target.position, counter);

			float newAngle = Mathf.Lerp(0, 360 + randAngle, counter);
			transform.eulerAngles = new Vector3(0,newAngle,0);

			yield return null;
		}

		print ("END MOVE: " + gameObject.name + ", " + transform.position.z);
		// Only reached when the animation completes; if StopAllCoroutines interrupts the move, the
		// next-turn check is skipped.
		TouchControls.instance.CheckForNextTurn();
	}

	public IEnumerator Move(Transform card, Transform target)
	{
		Vector3 startPos = card.transform.position;
		Vector3 endPos = target.transform.position;

		var counter = 0f;
		while (counter <= 1f)
		{
			counter += 0.2f;
			transform.position = Vector3.Lerp(startPos, endPos, counter);
	      	// Shrinks the card over the second half, from 0.9 at counter 0.6 to 0.3 at the final
	      	// 1.2 step.
	      	if (counter > 0.5f)
				transform.localScale = Vector3.one * (1.5f - counter);
  
			float angle = Mathf.LerpAngle(0, 180, counter);
			transform.eulerAngles = new Vector3(0,angle,0);
			yield return null;
		}
		gameObject.transform.position = new Vector3(-3000,3000,3000);
		gameObject.tag = "Card"; 
		transform.SetParent(target.transform);
	}

	public void ShiftCardEvent(string cardName)
	{
		if (!init)
		{
			startPos = transform.localPosition;
			init = true;
			isDown = true;
		}

		if (cardName == gameObject.name)
		{
			ShiftCardUp();
		}
		else
		{
			ShiftCardDown();
		}
	}
	
	public void ShiftCardUp()
	{
		// The guard keeps a card that is already up from restarting; StopAllCoroutines also
		// cancels any move in progress.
		if(!isUp){
			
			StopAllCoroutines();
			isDown = false;
			StartCoroutine(ShiftCard(true));
		}
	}

	public void ShiftCardDown()
	{
		if(!isDown){
			
			StopAllCoroutines();
			isUp = false;
			StartCoroutine(ShiftCard(false));
		}
	}

	IEnumerator ShiftCard(bool up)
	{
		upMove = up;

		isMoving = true;
		
		var counter = 0f;
		var sPos = transform.localPosition.z;
		float ePos;
		// Up lifts the card 0.3 along local z above its rest; down returns it to the rest
		// position.
		if(upMove){	ePos = startPos.z + 0.3f;}
		else {		ePos = startPos.z;}

		while (counter <= 1f)
		{
			counter += 0.2f;
			
			float z = Mathf.Lerp(sPos, ePos, counter);
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
			
			yield return null;
		}

		isMoving = false;

		// The flags are only set once the movement ends, so a shift that is interrupted leaves
		// both flags false.
		isUp = up;
		isDown = !up;
	}

	public void DisableCard(bool state)
	{
		// Disabled cards are tinted a flat 60 percent grey; re-enabling restores the colour read
		// in Start.
		float val = 0.6f;

		if(state){
			
			mCard.color = new Color(val, val, val); 
		}else{
			
			mCard.color = startColor;
		}
	}
}
