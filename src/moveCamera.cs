/*
 * Lets the player pan an orthographic camera by dragging and zoom it by pinching or
 * double-clicking, within the border sprite of the map. Start sets the zoom range from the map
 * name and the screen aspect. zoom and zoomFast refresh height and width, which Update uses to
 * rebuild the view corners CamTop and CamBottom around the camera position. Dragging pans only
 * when zoomed in below maxCamSize and while DragDropBunny.isDragging is false. Releasing the
 * button snaps the view back if it overshoots the border by more than 0.3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.Util;

public class moveCamera : MonoBehaviour {

	public float speed = 0.1F;
	private float orthoZoomSpeed = 0.01f;

	private Vector3 curMouse;
	private Vector2 backgroundSize;
	private Vector3 CamTop;
	private Vector3 CamBottom;

	private float height;
	private float width;
	private float maxCamSize;
	private float minCamSize;

	private bool is35;
	private bool isZoom;
	private bool isDoubleClick;

	void Start(){
		// Shrinks the border by 0.3 on each axis so the pan limits sit inside its edge; the z part
		// is dropped by the Vector2 assignment.
		backgroundSize = GameObject.Find ("bg_border").GetComponent<SpriteRenderer> ().bounds.size - new Vector3(0.3f,0.3f,1);
		if (Global.Map.Equals ("train") || Global.Map.Equals ("level1") || Global.Map.Equals ("level2")
			|| Global.Map.Equals ("level3") || Global.Map.Equals ("level4") || Global.Map.Equals ("level5") || Global.Map.Equals ("level6")) {
			Global.zoomSize = 1;
		} else {
			Global.zoomSize = 2;
		}
		// An aspect below 1.58 uses the larger range; e.g. 1024x768 (1.33) on a zoomSize 2 map
		// gives 8.4 to 14.4, while 16:9 (1.78) gives 6.4 to 11.2.
		if (((float)Screen.width / Screen.height) < 1.58f) {
			maxCamSize = 7.2f * Global.zoomSize;
			minCamSize = 4.2f * Global.zoomSize;
			is35 = true;
		} 
		else {
			maxCamSize = 5.6f * Global.zoomSize;
			minCamSize = 3.2f * Global.zoomSize;
			is35 = false;
		}
		// Starts fully zoomed out, where dragging is disabled.
		camera.orthographicSize = maxCamSize;
		height = 2f * camera.orthographicSize;
		width = height * camera.aspect;

		// These hold half-extents relative to the camera centre; Update adds transform.position to
		// get world corners and then resets them.
		CamTop = new Vector3 (width / 2, height / 2, 0);
		CamBottom = new Vector3 (-width / 2, -height / 2, 0);
	}
		
	void zoom(){
		Touch touch1 = Input.GetTouch (0);
		Touch touch2 = Input.GetTouch (1);

		Vector2 prevTouch0 = touch1.position - touch1.deltaPosition;
		Vector2 prevTouch1 = touch2.position - touch2.deltaPosition;

		float prevLength = (prevTouch0 - prevTouch1).magnitude;
		float currentLength = (touch1.position - touch2.position).magnitude;

		// Positive when the fingers move together, so pinching in zooms out; e.g. spacing falling
		// from 300 to 200 px adds 100 * 0.01 = 1 unit before clamping.
		float distMod = prevLength - currentLength;

		camera.orthographicSize += distMod * orthoZoomSpeed;
		camera.orthographicSize = Mathf.Max(camera.orthographicSize, minCamSize);
		camera.orthographicSize = Mathf.Min (camera.orthographicSize, maxCamSize);

		height = 2f * camera.orthographicSize;
		width = height * camera.aspect;
		CamTop = new Vector3 (width / 2, height / 2, 0);
		CamBottom = new Vector3 (-width / 2, -height / 2, 0);

		// Keeps curMouse current so a later drag does not start from a stale position.
		curMouse = Input.mousePosition;
	}


	// Update is called once per frame
	void Update() {
		// isZoom stays true until the next press, so a finger left down after a pinch cannot pan.
		if(Input.touchCount == 2){
			isZoom = true;
			zoom();
		}
		else if(Input.GetMouseButtonDown(0)) {
			// Every press starts zoomFast; a second press while its window is open counts as a
			// double click.
			StartCoroutine (zoomFast());
			curMouse = Input.mousePosition;
			isZoom = false;
		}
		//drag mouse and move camera
		else if(!isZoom && Input.GetMouseButton(0) && !curMouse.Equals(Input.mousePosition) && !DragDropBunny.isDragging && camera.orthographicSize < maxCamSize) 
		{
			Vector2 prevPosWorld = Camera.main.ScreenToWorldPoint(curMouse);
			Vector2 newPosWorld =Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector2 change =prevPosWorld - newPosWorld;
			
			// Turns the half-extents into world corners for the edge tests below.
			CamTop += transform.position;
			CamBottom += transform.position;

			// A move goes through only when the view edge it heads toward is still inside the
			// border on both axes; if the y test fails, nothing moves, even along x.
			if (CamBottom.x > -backgroundSize.x / 2 && change.x <= 0)
			{
				if (CamBottom.y > -backgroundSize.y / 2 && change.y <= 0)
				{
					transform.position = new Vector3(transform.position.x + change.x, transform.position.y + change.y, -10);

				}
				else if (CamTop.y < backgroundSize.y / 2 && change.y >= 0)
				{
					transform.position = new Vector3(transform.position.x + change.x, transform.position.y + change.y, -10);
				}
			}
			else if (CamTop.x < backgroundSize.x / 2 && change.x >= 0)
			{
				if (CamBottom.y > -backgroundSize.y / 2 && change.y <= 0)
				{
					transform.position = new Vector3(transform.position.x + change.x, transform.position.y + change.y, -10);

				}
				else if (CamTop.y < backgroundSize.y / 2 && change.y >= 0)
				{
					transform.position = new Vector3(transform.position.x + change.x, transform.position.y + change.y, -10);
				}
			}
				
		curMouse = Input.mousePosition;

		CamTop = new Vector3 (width / 2, height / 2, 0);
		CamBottom = new Vector3 (-width / 2, -height / 2, 0);
		}
		else if(Input.GetMouseButtonUp(0)){
			CamTop += transform.position;
			CamBottom += transform.position;
			// Snapping is skipped when the view reaches past both the top and bottom of the
			// border.
			if (!(CamTop.y > backgroundSize.y / 2 && CamBottom.y < -backgroundSize.y / 2)) {
				if (CamBottom.x < -(backgroundSize.x / 2  +0.3f)) {
					// Shifts by the overshoot so the edge lands on the border; e.g. a left edge at
					// -9.5 with a half-width of 9 moves the camera right by 0.5.
					transform.position = new Vector3 (-backgroundSize.x / 2 - CamBottom.x + transform.position.x, transform.position.y, -10);
				} else if (CamTop.x > (backgroundSize.x / 2 + 0.3f)) {
					transform.position = new Vector3 (backgroundSize.x / 2 - CamTop.x + transform.position.x, transform.position.y, -10);
				}
				if (CamBottom.y < -(backgroundSize.y/2 + 0.3f)) {
					transform.position = new Vector3 (transform.position.x, -backgroundSize.y / 2 - CamBottom.y + transform.position.y, -10);
				} else if (CamTop.y > (backgroundSize.y/2+0.3f)) {
					transform.position = new Vector3 (transform.position.x, backgroundSize.y / 2 - CamTop.y + transform.position.y, -10);
				} 
			}

			CamTop = new Vector3 (width / 2, height / 2, 0);
			CamBottom = new Vector3 (-width / 2, -height / 2, 0);
		}
	}
		
	IEnumerator zoomFast() {
		// On a second press in the window, this toggles between fully zoomed out (recentred on the
		// origin) and fully zoomed in; it does nothing while paused.
		if (isDoubleClick && Time.timeScale != 0) {
			if (camera.orthographicSize < maxCamSize) {
				transform.position = new Vector3 (0, 0, -10);
				camera.orthographicSize = maxCamSize;
			} else if (camera.orthographicSize > minCamSize) {
				camera.orthographicSize = minCamSize;
			}
			height = 2f * camera.orthographicSize;
			width = height * camera.aspect;
		}
		isDoubleClick = true;	
		// Waiting 0.2 * timeScale scaled seconds takes about 0.2 real seconds at any non-zero game
		// speed.
		yield return new WaitForSeconds(Time.timeScale * 0.2f);
		isDoubleClick = false;
	}
}
