/*
 * Plays a quiet level through typed input and checks the player's movement, look, fire, reload,
 * aim, health and HUD size. The Speed helper turns a run of frames into units per second from the
 * body's travel, so the speeds here are in those units. Ammo and health are read back from their
 * labels.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Moving, looking, firing, reloading, aiming, health and screen scaling of the player, through the levels that example/ builds.</summary>
public class PlayerTests {

	static Transform Body { get { return GameManager.playerColliderGlobal.transform; } }

	/// <summary>
	/// Distance moved divided by frames × Time.deltaTime gives units per second.
	/// </summary>
	static float Speed (string line, int frames) {
		Vector3 from = Body.position;
		Play.Hold(line + " " + frames);
		return (Body.position - from).magnitude / (frames * Time.deltaTime);
	}

	[Fact]
	public void WalkingEasesInBobsAndTheMouseTurnsWithPitchClamped () {
		Play.QuietLevel();
		Transform cam = Play.Player.transform;
		float midpoint = cam.localPosition.y;
		// Five frames in, the walk is still easing up, between 0.5 and 4; after the next 45 frames
		// the camera has bobbed and the walk holds at 6.
		Assert.InRange(Speed("w", 5), 0.5f, 4f);
		bool bobbed = false;
		for (int i = 0; i < 45; i++) {
			Play.Hold("w");
			bobbed |= Mathf.Abs(cam.localPosition.y - midpoint) > 0.001f;
		}
		Assert.True(bobbed);
		Assert.Equal(6f, Speed("w", 10), 1);
		// The body stays at height 1, while backing off runs at 3 and strafing at 3.6, each
		// measured after 60 frames to reach full speed.
		Assert.Equal(1f, Body.position.y, 2);
		Play.Hold("s 60");
		Assert.Equal(3f, Speed("s", 10), 1);
		Play.Hold("d 60");
		Assert.Equal(3.6f, Speed("d", 10), 1);
		Assert.True(Body.position.x > 1f);

		Play.Hold("mousex=1 1");
		Play.Hold("40");
		// One frame of mouse x at 1 turns 15 degrees, matching the sensitivity of 15 checked
		// later; a strong upward pull is held at 300, that is 60 degrees up.
		Assert.Equal(15f, cam.localEulerAngles.y, 1);
		Play.Hold("mousey=2 10");
		Play.Hold("40");
		Assert.Equal(300f, cam.localEulerAngles.x, 1);
	}

	[Fact]
	public void FiringDrawsABulletAlongTheViewWithLightSmokeAndAlternatingSounds () {
		Play.QuietLevel();
		PlayerScript p = Play.Player;
		AudioSource[] sounds = p.gunObject.GetComponents<AudioSource>();
		Light light = p.gunObject.transform.GetChild(0).GetComponent<Light>();
		float height = p.transform.localPosition.y;
		Play.Hold("mouse0 1");
		// The magazine starts at 21 with 126 in reserve, so one shot reads 20/126.
		Assert.Equal("20/126", p.ammoText.text);
		Assert.Equal(height, p.transform.localPosition.y, 2);
		// The shot took slot 49, the pool's first draw, and it flies along the view within a
		// degree.
		GameManager.bulletObject bullet = GameManager.bullets[49];
		Assert.True(bullet.inUse);
		Assert.Equal("PlayerBullet", bullet.gObject.tag);
		Assert.InRange(Vector3.Angle(p.transform.forward, bullet.rigidBody.velocity), 0f, 1f);
		Assert.True(light.enabled);
		Assert.True(GameManager.particleSystems[0].inUse && GameManager.particleSystems[0].pSystem.isPlaying);
		// Shots alternate between the gun's two audio sources, so the second shot plays the other
		// one.
		Assert.True(sounds[0].isPlaying && !sounds[1].isPlaying);
		Play.Hold("2");
		Assert.False(light.enabled);
		// Held for 3 frames, only one more shot fires, leaving 19.
		Play.Hold("mouse0 3");
		Assert.Equal("19/126", p.ammoText.text);
		Assert.True(sounds[1].isPlaying);
	}

	[Fact]
	public void FireRateIsCappedSpreadGrowsAndAnEmptyPoolFiresNothing () {
		Play.QuietLevel();
		PlayerScript p = Play.Player;
		Play.Hold("mouse0 30");
		// Shots fired are read back as 21 minus what is left in the magazine.
		int shots = 21 - int.Parse(p.ammoText.text.Split('/')[0]);
		Assert.InRange(shots, 7, 11);
		Assert.Equal(1f, Play.Get<float>(p, "spread"), 3);
		// Recoil has pitched the view up by between 0.5 and 10 degrees.
		Assert.InRange(p.transform.localEulerAngles.x, 350f, 359.5f);

		Play.Hold("60");
		// With every pool slot taken, firing draws -1 and spends no round.
		for (int i = 0; i < GameManager.bullets.Length; i++) GameManager.bullets[i].inUse = true;
		string before = p.ammoText.text;
		Play.Hold("mouse0 3");
		Assert.Equal(before, p.ammoText.text);
	}

	[Fact]
	public void ReloadMovesRoundsBeforeTheClipEndsAndBlocksFiringUntilAfter () {
		Play.QuietLevel();
		PlayerScript p = Play.Player;
		Animation anim = p.gunObject.GetComponent<Animation>();
		Play.Hold("r 1");
		// A full magazine does not start a reload.
		Assert.False(anim.isPlaying);

		Play.Hold("mouse0 1");
		Play.Hold("r 1");
		Assert.True(anim.isPlaying);
		Play.Hold("mouse0 66");
		// The rounds move at a point between 67 and 72 frames into the reload, and firing stays
		// blocked until somewhere between 84 and 90 frames.
		Assert.Equal("20/126", p.ammoText.text);
		Play.Hold("mouse0 6");
		Assert.Equal("21/125", p.ammoText.text);
		Play.Hold("mouse0 12");
		Assert.Equal("21/125", p.ammoText.text);
		Play.Hold("mouse0 6");
		Assert.NotEqual("21/125", p.ammoText.text);
	}

	[Fact]
	public void ReloadSplitsBetweenMagazineAndReserve () {
		Play.QuietLevel();
		PlayerScript p = Play.Player;
		Animation anim = p.gunObject.GetComponent<Animation>();
		Play.Set(p, "roundsInMagazine", 5);
		Play.Set(p, "totalRounds", 100);
		Play.Hold("r 1");
		Play.Hold("90");
		// Five in the magazine needs 16 more to reach 21, leaving 100 − 16 = 84.
		Assert.Equal("21/84", p.ammoText.text);

		// Firing with an empty magazine reloads, and it takes all of a reserve no larger than a magazine.
		Play.Set(p, "roundsInMagazine", 0);
		Play.Set(p, "totalRounds", 10);
		Play.Hold("mouse0 1");
		Assert.True(anim.isPlaying);
		Play.Hold("90");
		// With 10 in reserve all 10 go in; after one more shot, the empty reserve leaves nothing
		// to reload.
		Assert.Equal("10/0", p.ammoText.text);
		Play.Hold("mouse0 1");
		Play.Hold("r 1");
		Assert.False(anim.isPlaying);
	}

	[Fact]
	public void AimingDownSightsNarrowsTheViewSlowsTheTurnAndTheWalkButNotWhileReloading () {
		Play.QuietLevel();
		PlayerScript p = Play.Player;
		Play.Hold("mouse1 40");
		// Aiming narrows the view to 40, halves the turn sensitivity from 15 to 7.5, hides the
		// crosshair and brings the gun to its sight position; walking while aiming runs at 1.8.
		Assert.Equal(40f, Camera.main.fieldOfView, 0);
		Assert.Equal(7.5f, p.sensitivityX);
		Assert.Equal(0f, p.crosshair.color.a);
		Assert.InRange((p.gunObject.transform.localPosition - p.adsLocalGunPosition).magnitude, 0f, 0.01f);
		Play.Hold("w mouse1 60");
		Assert.Equal(1.8f, Speed("w mouse1", 10), 1);

		Play.Hold("60");
		// After release the view is back at 60, and a reload started before aiming keeps the view
		// and sensitivity unchanged.
		Assert.Equal(60f, Camera.main.fieldOfView, 0);
		Play.Hold("mouse0 1");
		Play.Hold("r 1");
		Play.Hold("mouse1 20");
		Assert.Equal(60f, Camera.main.fieldOfView, 0);
		Assert.Equal(15f, p.sensitivityX);
	}

	[Fact]
	public void DamageShowsMarkersRegeneratesAndDeathFadesDropsTheCameraAndRestarts () {
		Play.QuietLevel();
		PlayerScript p = Play.Player;
		Transform damager = new GameObject("Damager").transform;
		damager.position = new Vector3(10, 1, 0);
		p.damagePlayer(100, damager);
		Play.Hold("1");
		// Health starts at 400 and the label shows a quarter of it, so 300 reads 75. The hit comes
		// from +x and turns the marker to 270 degrees, and the overlay's 0.25 equals the quarter
		// lost.
		Assert.Equal("75", p.healthText.text);
		Assert.Equal(1f, p.hurtMarker.color.a);
		Assert.Equal(270f, p.hurtMarker.rectTransform.localEulerAngles.z, 1);
		Assert.Equal(0.25f, p.bloodScreenOverlay.color.a, 3);
		Assert.Equal(0f, p.GetComponent<DesaturateEffect>().desaturateAmount);

		p.damagePlayer(200, damager);
		Play.Hold("1");
		// At 100 health the screen is half desaturated; after 120 frames no health has come back,
		// and 55 frames later 30 to 70 has returned.
		Assert.Equal(0.5f, p.GetComponent<DesaturateEffect>().desaturateAmount, 3);
		Play.Hold("120");
		Assert.Equal(100f, p.health);
		Play.Hold("55");
		Assert.InRange(p.health, 130f, 170f);

		p.damagePlayer(1000, damager);
		// A hit after death still leaves a single rigidbody on the camera.
		p.damagePlayer(50, damager);
		float y = p.transform.position.y;
		Play.Hold("20");
		Assert.False(GameManager.playerLiving);
		Assert.Single(p.GetComponents<Rigidbody>());
		Assert.True(p.gunObject == null);
		Assert.True(p.transform.position.y < y);
		// Twenty frames after death the camera has dropped, the gun is gone and the black fade is
		// at 0.6; 85 frames later level 0 is loaded again with a new player.
		Assert.Equal(0.6f, ((RawImage)Play.Get<RawImage>(GameManager.Instance, "blackFadeImage")).color.a, 2);
		Play.Hold("85");
		Assert.Equal(0, Application.loadedLevel);
		Assert.NotSame(p, Play.Player);
		Assert.True(GameManager.playerLiving);
	}

	[Fact]
	public void HudScalesWithTheScreenWidthAgainst1920 () {
		Screen.width = 960;
		try {
			Play.QuietLevel();
			PlayerScript p = Play.Player;
			// The expected sizes are those for 960, half of 1920; the width is restored in finally
			// so later tests see 1920.
			Assert.Equal(37, p.healthText.fontSize);
			Assert.Equal(new Vector2(250, 62.5f), p.ammoText.rectTransform.sizeDelta);
			Assert.Equal(new Vector2(250, 250), p.hurtMarker.rectTransform.sizeDelta);
			Assert.Equal(new Vector2(25, 25), p.crosshair.rectTransform.sizeDelta);
			Assert.Equal(new Vector2(50, 50), GameManager.Instance.hitMarker.rectTransform.sizeDelta);
			Text popup = GameManager.overheadCanvasGlobal.GetComponentsInChildren<Text>()[2];
			Assert.Equal(30, popup.fontSize);
			Assert.Equal(new Vector2(500, 50), popup.rectTransform.sizeDelta);
		} finally {
			Screen.width = 1920;
		}
	}
}
