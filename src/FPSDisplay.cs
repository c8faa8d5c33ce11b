/*
 * Shows the frame time and frame rate, smoothed over recent frames.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplay : MonoBehaviour
{
	float deltaTime;
	Text hud;
	
	private void Start()
	{
		hud = GetComponent<Text>();
	}

	private void Update()
	{
		// Each frame moves 10% toward the latest frame time, giving an exponential moving average.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		hud.text = text;
	}
}
