/*
 * Sizes this UI element to the screen width and places it in the bottom-right corner; each press
 * flips the shared GameManager.adsButtonActive flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ADSScript : MonoBehaviour, IPointerDownHandler {

	private bool ads;

	void Start () {
		RectTransform rectTrans = GetComponent<RectTransform>();
		// The scale factor is Screen.width/1920*2.5, so a 960-pixel-wide screen gives 1.25 times
		// the authored size.
		rectTrans.sizeDelta = rectTrans.sizeDelta * Screen.width/1920f*2.5f;
		rectTrans.position = new Vector2 (Screen.width-rectTrans.sizeDelta.x*0.5f,rectTrans.sizeDelta.y*0.5f);
	}

	public void OnPointerDown(PointerEventData data){
		if(!ads)
			ads = true;
		else
			ads = false;
		
		GameManager.adsButtonActive = ads;
	}
}
