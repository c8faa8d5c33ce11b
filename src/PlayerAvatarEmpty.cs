/*
 * Sends a view update to AnimationController: the transform if the object is tagged Finish,
 * otherwise the object's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerAvatarEmpty : MonoBehaviour {

	void UpdateView() {	
		if (gameObject.tag == "Finish") {
			AnimationController.instance.UpdateView(transform);
		}else{
			AnimationController.instance.ShowGUI(gameObject.name);
		}
	}
}
