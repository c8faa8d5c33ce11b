/*
 * Shows a suit by overriding an image's sprite with the one at that suit name's index in a fixed
 * list.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetTrumpCard : MonoBehaviour {

	public Image suitImage;
	public Sprite[] suits;			// Spade, Club, Diamond, Heart

	private string[] names = { "Spade", "Club", "Diamond", "Heart" };

	public void SetCard (string suit) {
		// A name not in the list gives index -1, and the array access then throws.
		suitImage.overrideSprite = suits[System.Array.IndexOf(names, suit)];
	}
}
