/*
 * A hand view that takes a card as a child and lays out its cards again.
 */
using System.Collections;
using UnityEngine;

public interface ICards {
	IEnumerator AddCard (Transform card);
	void RepositionAllCards ();
}
