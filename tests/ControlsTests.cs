/*
 * Builds each button on a bare object in an empty scene, calls its pointer handlers directly, and
 * checks the shared GameManager flags and the size and place the button takes after one frame.
 * Both tests change the static screen width and set it back to 1920 at the end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>The on-screen aim and fire buttons and their screen scaling, through frames of the engine stand-in.</summary>
public class ControlsTests {

	static T Button<T> () where T : MonoBehaviour {
		GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
		go.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 80);
		return go.AddComponent<T>();
	}

	[Fact]
	public void FireButtonHoldsShootingOnlyWhilePressedAndScalesWithTheScreen () {
		Play.Empty();
		Screen.width = 960;
		ShootScript fire = Button<ShootScript>();
		Engine.Frame();
		// Both sizes fit 250 × Screen.width / 1920: 250 × 960 / 1920 = 125 wide here, and 250 ×
		// 1280 / 1920 = 166.67 below.
		Assert.Equal(new Vector2(125, 100), fire.GetComponent<RectTransform>().sizeDelta);

		fire.OnPointerDown(new PointerEventData(null));
		Engine.Frames(3);
		Assert.True(GameManager.isShooting);
		fire.OnPointerUp(new PointerEventData(null));
		Engine.Frame();
		Assert.False(GameManager.isShooting);
		Object.Destroy(fire.gameObject);
		Screen.width = 1920;
	}

	[Fact]
	public void AdsButtonTogglesAndSitsInTheBottomRightCorner () {
		Play.Empty();
		Screen.width = 1280;
		ADSScript ads = Button<ADSScript>();
		Engine.Frame();
		RectTransform rect = ads.GetComponent<RectTransform>();
		Assert.Equal(166.67f, rect.sizeDelta.x, 2);
		Assert.Equal(new Vector3(1280 - rect.sizeDelta.x / 2, rect.sizeDelta.y / 2, 0), rect.position);

		// Each press flips the flag, and no release is needed between presses.
		ads.OnPointerDown(new PointerEventData(null));
		Assert.True(GameManager.adsButtonActive);
		ads.OnPointerDown(new PointerEventData(null));
		Assert.False(GameManager.adsButtonActive);
		Object.Destroy(ads.gameObject);
		Screen.width = 1920;
	}
}
