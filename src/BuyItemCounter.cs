/*
 * Counts down on a Text to the bank's free item. StartTimer must run first, since it fetches the
 * Text and sets the end time. When no time is left, the bank's free item is set once and the
 * counting stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyItemCounter : MonoBehaviour
{
	private Text timeText;
	private float endTime;
	private bool isRunning = false;

	public void StartTimer(int seconds)
	{
		timeText = GetComponent<Text>();
		endTime = Time.time + seconds;
		isRunning = true;
		UpdateTimer();
	}

	void Update()
	{
		if (isRunning)
			UpdateTimer();
	}

	private void UpdateTimer()
	{
		// Rounded up, so 0.2 s left shows 00:00:01, and 3725 s shows 01:02:05.
		int left = (int)Mathf.Ceil(endTime - Time.time);
		if (left <= 0)
		{
			isRunning = false;
			GameGUI.instance.bank.SetFreeItem();
			return;
		}

		timeText.text = "<color=grey>" + (left / 3600).ToString("00") + ":" + (left / 60 % 60).ToString("00") + ":" + (left % 60).ToString("00") + "</color>";
	}
}
