/*
 * Button handlers of the online game menu and result panel, each handing the click to the
 * GameRevolver singleton, its Bura model or its adapter helper.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Bura;

// the menu of the online game
public class MenuScript : MonoBehaviour {

	public static MenuScript instance;
	public static System.Action buttonCancel;

	public Button bSurrender;
	public GameObject confirmPanel;

	void Awake () {
		instance = this;
	}

	public void ButtonSurrender () {
		// The button is disabled first, so further clicks do not send the surrender again.
		bSurrender.interactable = false;
		(GameRevolver.instance.m_model as LGMBura).surrender();
	}

	public void ButtonExit () {
		GameRevolver.instance.exit();
	}

	// the result panel's buttons
	public void ButtonAgain () {
		GameRevolver.instance.m_adapterHelper.gameAccept();
	}

	public void ButtonJoin () {
		GameRevolver.instance.m_adapterHelper.gamePlayerEnterToPlace();
	}

	public void ButtonClose () {
		GameRevolver.instance.result.gameObject.SetActive(false);
	}
}
