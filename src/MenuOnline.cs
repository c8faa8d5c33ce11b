using UnityEngine;

public class MenuOnline : MonoBehaviour
{
	public static MenuOnline instance;
	public static bool testServer = false;

	void Awake()
	{
		instance = this;
	}

	public void UnlockAchievement(string id)
	{
		Social.ReportProgress(id, 100.0, (bool success) => Debug.Log("Achievement " + id + (success ? " unlocked" : " not unlocked")));
	}

	public GameObject guiCamera;
	public GameObject mainMenu;
	public GameObject modal;
	public GameObject modalClose;

	// the wait panel over the screens; close: with its close button
	public void ShowModal(bool state, bool close)
	{
		modal.SetActive(state);
		modalClose.SetActive(close);
	}
}
