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
	public GameObject modalCancel;

	// the wait panel over the screen, with or without its cancel button
	public void ShowModal(bool state, bool cancel = true)
	{
		if (modal != null)
		{
			modal.SetActive(state);
		}
		if (modalCancel != null)
		{
			modalCancel.SetActive(state && cancel);
		}
	}
}
