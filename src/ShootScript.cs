/*
 * Turns a UI element into a hold-to-fire control: pointer events set heldDown, and Update copies
 * it into GameManager.isShooting each frame for PlayerScript.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShootScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	private bool heldDown;

	void Start()
	{
		RectTransform rTransform = GetComponent<RectTransform>();
		// Scales with screen width like the other HUD elements.
		rTransform.sizeDelta = rTransform.sizeDelta * (Screen.width / 1920.0f) * 2.5f;
	}

	void Update()
	{
		if (heldDown)
		{
			GameManager.isShooting = true;
		}
		else
		{
			GameManager.isShooting = false;
		}
	}

	public void OnPointerDown(PointerEventData data)
	{
		heldDown = true;
	}

	public void OnPointerUp(PointerEventData data)
	{
		heldDown = false;
	}
}
