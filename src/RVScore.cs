/*
 * Shows a round score in one Text and animates a running total in the Text on the same object.
 * AddScore stores the new total at once and starts a coroutine that counts the shown number from
 * the old total to the new one over 20 frames.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;

public class RVScore : MonoBehaviour
{


	public Text roundScore;

	private Text tScore;
	private int totalScore = 0;

	private void Awake()
	{
		tScore = GetComponent<Text>();
	}

	public void AddRoundScore(int num)
	{
		roundScore.text = num.ToString();
	}

	public void AddScore(int num)
	{
		if(num == totalScore)
		{
			return;
		}

		int delta = num - totalScore;
		totalScore = num;
		StartCoroutine(AnimateScore(delta));
	}

	private IEnumerator AnimateScore(int num)
	{
		int counter = 0;

		// Step added each frame: a rise from 100 to 160 gives 3 per frame, and the exact total is
		// written after the loop.
		float p = (float)num / 20f;

		float tmp = (float)(this.totalScore - num);

		while(counter < 20)
		{
			tmp += p;

			if(tScore != null) 
			{
				tScore.text = ((int)tmp).ToString();
			}
			counter++;
			yield return null;	
		}

		tScore.text = totalScore.ToString();


	}

	public void ResetScore()
	{
		totalScore = 0;
		tScore.text = "0";
	}

	public void ResetGameScore()
	{
		roundScore.text = "0";
	}
}
