/*
 * Swings this panel about its Z axis as a pointer drags, holding it at 0 (closed) or in the arc
 * from maxAngle to 360. The public newOnDrag* handlers take EventSystem pointer data, and the
 * OnStartDrag/OnDrag/OnEndDrag trio does the same from Input.mousePosition. Begin records the grab
 * point and angle offset, drag rotates and disables buttons once past a threshold, and end
 * re-enables them and animates to open or closed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class SidePanelControls : MonoBehaviour
{

	public Button[] buttons;
	private float maxAngle = 323;
	/// <summary>
	/// Never assigned, so it stays 0.
	/// </summary>
	private float minAngle;
	private float dragDelta = 10;
	private float baseAngle;

	private float maxDelta = 0;

	private float startPos = 0;
	private float mouseDelta = 0;
	private Vector3 startPoint;
	private bool isDrag;
	private bool isDisabled;

	
    public void newOnDrag(BaseEventData bed)
    {
        var ped = bed as PointerEventData;
        var posChange = startPoint.y - ped.position.y;

		// Movement within dragDelta of the start is ignored until a drag has begun, so taps reach
		// the buttons.
		if (!isDrag && posChange > -dragDelta && posChange < dragDelta)
			return;

		if ( ! isDisabled)
		{
			EnableButtons(false);
			isDisabled = true;
		}

		isDrag = true;
		mouseDelta = startPos - ped.position.y;

		Vector2 pos = ped.position - new Vector2(transform.position.x, transform.position.y);
		// Subtracting baseAngle keeps the panel's angle relative to where it was grabbed.
		float ang = Mathf.Atan2(pos.y, pos.x) * Mathf.Rad2Deg - baseAngle;
		transform.rotation = Quaternion.AngleAxis(ang, Vector3.forward);

		// Clamps the angle: z=200 jumps to 323, and z=50 resets to 0.
		if (transform.eulerAngles.z < maxAngle)
			if(transform.eulerAngles.z > 100)
				transform.eulerAngles = new Vector3(0,0, maxAngle);

		if (transform.eulerAngles.z > minAngle)
			if(transform.eulerAngles.z < 100)
				transform.rotation = Quaternion.identity;

    }

	public void newOnDragBegin(BaseEventData bed)
	{
		var ped = bed as PointerEventData;
		isDisabled = false;
		startPoint = ped.position;
		startPos = ped.position.y;

		Vector2 pos = ped.position - new Vector2(transform.position.x, transform.position.y);
		baseAngle = Mathf.Atan2(pos.y, pos.x) * Mathf.Rad2Deg;
		// Stores the pointer angle minus the panel's current angle, which newOnDrag subtracts back
		// out.
		baseAngle -= Mathf.Atan2(transform.right.y, transform.right.x) * Mathf.Rad2Deg;
	}

	public void newOnDragEnd(BaseEventData bed)
	{
		if( ! isDrag)
			return;

		EnableButtons(true);

		isDrag = false;
		// mouseDelta is positive when the pointer has moved down, which pages open to maxAngle.
		int dir = mouseDelta > 0 ? 1 : -1;
		
		// A drag longer than maxDelta pages directly; shorter ones snap to the nearer end.
		if(mouseDelta*dir > maxDelta)
		{
			StartCoroutine(FastPage(dir));
		}else
			StartCoroutine(FitPage());

	}

	IEnumerator Start () 
	{
		maxDelta = Screen.height / 7.5f;
		// Integer arithmetic, so a 1000 px screen gives 16, not 16.67.
		dragDelta = 10 * Screen.height / 600;

		float c = 0;
		while(c < 1)
		{
			// About 34 frames from maxAngle back to 0.
			c += 0.03f;
			float ang = Mathf.LerpAngle(maxAngle, 0, c);
			transform.rotation = Quaternion.AngleAxis(ang, Vector3.forward);
			yield return null;
		}
	}
	
	// Update is called once per frame
	void Update () {

	}
	void OnStartDrag()
	{

		// Only presses within 190 px of the left edge count.
		if(Input.mousePosition.x > 190)
			return;

		isDisabled = false;
		startPoint = Input.mousePosition;
		startPos = Input.mousePosition.y;

		Vector3 pos = Input.mousePosition - transform.position;
		baseAngle = Mathf.Atan2(pos.y, pos.x) * Mathf.Rad2Deg;
		baseAngle -= Mathf.Atan2(transform.right.y, transform.right.x) * Mathf.Rad2Deg;
	}

	void OnDrag()
	{

		if(Input.mousePosition.x > 190)
			return;

		var posChange = startPoint.y - Input.mousePosition.y;
		if(!isDrag && posChange > -dragDelta && posChange < dragDelta)
			return;


		if ( ! isDisabled )
		{
			EnableButtons(false);
			isDisabled = true;
		}
		isDrag = true;
		mouseDelta = startPos - Input.mousePosition.y;
		Vector3 pos = Input.mousePosition - transform.position;
		float ang = Mathf.Atan2(pos.y, pos.x) * Mathf.Rad2Deg - baseAngle;
		transform.rotation = Quaternion.AngleAxis(ang, Vector3.forward);

		if (transform.eulerAngles.z < maxAngle)
			if(transform.eulerAngles.z > 100)
				transform.eulerAngles = new Vector3(0,0, maxAngle);

		if (transform.eulerAngles.z > minAngle)
			if(transform.eulerAngles.z < 100)
				transform.rotation = Quaternion.identity;
	}

	void OnEndDrag()
	{
		if( ! isDrag)
			return;

		EnableButtons(true);
		isDrag = false;
		int dir = mouseDelta > 0 ? 1 : -1;
		
		if(mouseDelta*dir > maxDelta)
		{
			StartCoroutine(FastPage(dir));
		}else
			StartCoroutine(FitPage());
	}

	IEnumerator FitPage()
	{
		float c = 0;
		float cAngle = transform.eulerAngles.z;

		if (cAngle == 0)
			yield break;

		float endAngle = 0;
		// Threshold is (360-323)/2 = 18.5: z=330 goes to 323, z=350 goes to 0.
		if (360 - transform.eulerAngles.z > (360 - maxAngle) / 2)
			endAngle = maxAngle;

		while (c < 1) 
		{
			c += 0.1f;
			float ang = Mathf.LerpAngle(cAngle, endAngle, c);
			transform.rotation = Quaternion.AngleAxis(ang, Vector3.forward);
			yield return null;
		}
	}

	IEnumerator FastPage(int dir)
	{
		float c = 0;
		float cAngle = transform.eulerAngles.z;
		float endAngle = 0;

		if (dir == 1)
			endAngle = maxAngle;

		while (c < 1) 
		{
			// About five frames, twice as fast as FitPage.
			c += 0.2f;
			float ang = Mathf.LerpAngle(cAngle, endAngle, c);
			transform.rotation = Quaternion.AngleAxis(ang, Vector3.forward);
			yield return null;
		}
	}

	void EnableButtons(bool state)
	{
		foreach (var but in buttons) 
		{
			but.interactable = state;
		}
	}
}
