/*
 * Binds a seat's avatar view: it moves the avatar GameObject onto this object's position and shows
 * it, and sets the shown name and icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarSetup : MonoBehaviour {

	public GameObject avatar;
	public Text tName;
	public Image iIcon;

	public void SetPositionAvatar () {
		avatar.transform.position = transform.position;
		avatar.SetActive(true);
	}

	public void SetName (string newName) {
		tName.text = newName;
	}

	public void SetIcon (Sprite icon) {
		iIcon.overrideSprite = icon;
	}
}
