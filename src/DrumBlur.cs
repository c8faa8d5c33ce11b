/*
 * Pages the lobby's table drum. The up or down button starts a coroutine that shows the blur,
 * waits rotateTime and moves the collection one page. It then shows each arrow only where tables
 * remain in that direction.
 */
using System.Collections;
using UnityEngine;

public class DrumBlur : MonoBehaviour {

	public static DrumBlur instance;

	public RVQuickCollection collection;
	public GameObject upArrow;
	public GameObject downArrow;
	public GameObject blur;
	public float rotateTime = .5f;

	[HideInInspector]
	public bool isRotate = false;


	private void Awake () {
		instance = this;
	}

	public void ShowUpArrow (bool state) {
		upArrow.SetActive(state);
	}

	public void ShowDownArrow (bool state) {
		downArrow.SetActive(state);
	}

	/// <summary>
	/// A press while a turn runs is ignored, because the coroutine sets isRotate before its first
	/// wait.
	/// </summary>
	public void ButtonUp () {
		if (isRotate)
			return;
		StartCoroutine(Rotate(true));
	}

	public void ButtonDown () {
		if (isRotate)
			return;
		StartCoroutine(Rotate(false));
	}

	// the drum turns a page: blurred while it turns, the next (up) or previous (down) six tables after
	private IEnumerator Rotate (bool up) {
		isRotate = true;
		blur.SetActive(true);
		yield return new WaitForSeconds(rotateTime);

		if (up) {
			collection.nextPage();
		} else {
			collection.prevPage();
		}
		// The arrows follow the page reached: up while tables lie after it, down while tables lie
		// before it.
		ShowUpArrow(collection.m_tablesAfter.Count > 0);
		ShowDownArrow(collection.m_tablesBefore.Count > 0);

		blur.SetActive(false);
		isRotate = false;
	}
}
