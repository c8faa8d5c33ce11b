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

	public GameObject modal;

	// the wait panel over the screens
	public void ShowModal(bool state)
	{
		modal.SetActive(state);
	}

	public GameObject guiCamera;
	public GameObject mainMenu;

	// the wait panel, at once when not animated
	public void ShowModal(bool state, bool animated)
	{
		ShowModal(state);
	}

	public Sprite userSprite;
}
