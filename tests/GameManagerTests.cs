/*
 * Calls the GameManager's pools and services directly on a loaded level and checks what they
 * return, then checks the billboard, the body IK cull and the blood system on a level's first
 * enemy. Timed cases compare against fixed frame counts run through Play.Hold.
 */
using System.IO;
using System.Linq;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The GameManager's services, the billboard, the IK cull and the blood system.</summary>
public class GameManagerTests {

	static GameManager Gm { get { return GameManager.Instance; } }

	[Fact]
	public void BulletPoolDrawsFromAlternateEndsUntilAllAreOut () {
		Play.QuietLevel();
		// Calls alternate between the two ends, 49 then 0. Drawing does not claim a slot: with 0
		// to 48 taken, 49 comes back, so only the caller's inUse marks a slot.
		Assert.Equal(49, Gm.GetAvailableBullet());
		Assert.Equal(0, Gm.GetAvailableBullet());
		for (int i = 0; i < 49; i++) GameManager.bullets[i].inUse = true;
		Assert.Equal(49, Gm.GetAvailableBullet());
		GameManager.bullets[49].inUse = true;
		// With all 50 slots in use, the pool returns -1.
		Assert.Equal(-1, Gm.GetAvailableBullet());
	}

	[Fact]
	public void ParticlePoolIsExhaustedAtFifteenAndFreedAfterOnePointFourSeconds () {
		Play.QuietLevel();
		for (int i = 0; i < 15; i++) {
			GameManager.particleSystems[i].inUse = true;
			GameManager.particleSystems[i].pSystem.Play();
		}
		Assert.Equal(-1, Gm.GetAvailableParticleSystem());
		// 65 frames is short of 1.4 s and 75 is past it at 0.02 s a frame; the freed system is
		// also stopped.
		Play.Hold("65");
		Assert.Equal(-1, Gm.GetAvailableParticleSystem());
		Play.Hold("10");
		Assert.Equal(0, Gm.GetAvailableParticleSystem());
		Assert.False(GameManager.particleSystems[0].pSystem.isPlaying);
	}

	[Fact]
	public void SoundsAreHeardInRangeUntilTheyExpireExceptByTheirSource () {
		Play.QuietLevel();
		GameObject source = new GameObject("Source");
		Vector3 at = new Vector3(10, 0, 0);
		// The sound lasts 0.25 s. It is heard from 10 away within range 30, but not by its own
		// source or from 40 away, and after 13 frames it has expired.
		Assert.True(Gm.addSound(at, 0.25f, source));
		Assert.Equal(at, Gm.isSoundInRange(Vector3.zero, 30, null));
		Assert.Equal(Vector3.zero, Gm.isSoundInRange(Vector3.zero, 30, source));
		Assert.Equal(Vector3.zero, Gm.isSoundInRange(new Vector3(50, 0, 0), 30, null));
		Play.Hold("13");
		Assert.Equal(Vector3.zero, Gm.isSoundInRange(Vector3.zero, 30, null));
		// Once the first sound has expired, fifteen more fit and the sixteenth is refused.
		for (int i = 0; i < 15; i++) Assert.True(Gm.addSound(at, 1f, null));
		Assert.False(Gm.addSound(at, 1f, null));
	}

	[Fact]
	public void ClosestLivingEnemyInRangeIsFound () {
		Play.Level(0);
		EnemyScript ak = Play.Enemy(0), spas = Play.Enemy(1);
		// A point 2 units away finds the nearer enemy, a point 40 units back finds none, and a
		// dead enemy is skipped even at its own position.
		Assert.Same(ak, Gm.findClosestEnemyInRange(ak.transform.position + new Vector3(0, 0, 2), 20));
		Assert.Same(spas, Gm.findClosestEnemyInRange(spas.transform.position, 5));
		Assert.Null(Gm.findClosestEnemyInRange(new Vector3(0, 0, -40), 20));
		spas.damagePerson(200, Vector3.zero, Vector3.zero);
		Assert.Null(Gm.findClosestEnemyInRange(spas.transform.position, 5));

		GameObject extra = new GameObject("Extra", typeof(EnemyScript));
		// The new object takes slot 2, after the level's two enemies, with its EnemyScript stored
		// beside it.
		Gm.SetEnemyInPool(extra);
		Assert.Same(extra, GameManager.enemies[2].gObject);
		Assert.Same(extra.GetComponent<EnemyScript>(), GameManager.enemies[2].script);
	}

	[Fact]
	public void BulletHoleFacesTheNormalUnderItsParent () {
		Play.QuietLevel();
		Transform wall = new GameObject("Wall").transform;
		wall.position = new Vector3(0, 0, 5);
		// The hole becomes the wall's first child, placed at the hit point with its up axis along
		// the normal.
		Gm.addBulletHole(new Vector3(1, 2, 4.5f), Vector3.back, wall);
		Transform hole = wall.GetChild(0);
		Assert.Equal(new Vector3(1, 2, 4.5f), hole.position);
		Assert.Equal(Vector3.back, hole.rotation * Vector3.up);
	}

	[Fact]
	public void KillPopupsStackAndFadeAndTheHitMarkerFades () {
		Play.QuietLevel();
		Text[] popups = GameManager.overheadCanvasGlobal.GetComponentsInChildren<Text>().Where(t => t.name.StartsWith("Popup")).ToArray();
		// The second call pushes the first popup down by its own height and shows the next popup
		// at the first one's old height.
		Gm.enemyKilled();
		float y = popups[0].rectTransform.position.y;
		Gm.enemyKilled();
		Assert.Equal(y - popups[0].rectTransform.sizeDelta.y, popups[0].rectTransform.position.y);
		Assert.Equal("ENEMY KILLED  100", popups[1].text);
		Assert.Equal(y, popups[1].rectTransform.position.y);
		// After 100 frames the newest popup is fully shown at full scale, and 30 frames later it
		// has faded out.
		Play.Hold("100");
		Assert.Equal(1f, popups[1].color.a);
		Assert.Equal(1f, popups[1].rectTransform.localScale.x, 2);
		Play.Hold("30");
		Assert.Equal(0f, popups[1].color.a);

		Vector3 point = new Vector3(2, 1.6f, 10);
		// The marker is placed at the point's screen position, fully opaque, and fades to 0.5 over
		// 10 frames.
		Gm.showHitMarker(point);
		Assert.Equal(Camera.main.WorldToScreenPoint(point), Gm.hitMarker.rectTransform.position);
		Assert.Equal(1f, Gm.hitMarker.color.a);
		Play.Hold("10");
		Assert.Equal(0.5f, Gm.hitMarker.color.a, 3);
	}

	[Fact]
	public void BillboardKeepsItsScreenSizeAndFacesTheCamera () {
		Play.Level(0);
		CameraFacingBillboard board = Play.Enemy(0).GetComponentsInChildren<CameraFacingBillboard>()[0];
		Transform cam = Camera.main.transform;
		Play.Hold("mousex=0.5 1");
		Play.Hold("5");
		// Scale is a tenth of the distance from the camera's plane to the board, and the board's
		// forward faces back at the camera within a degree.
		float distance = new Plane(cam.forward, cam.position).GetDistanceToPoint(board.transform.position);
		Assert.Equal(distance * 0.1f, board.transform.localScale.x, 1);
		Assert.InRange(Vector3.Angle(board.transform.forward, -cam.forward), 0f, 1f);
	}

	[Fact]
	public void BodyIKIsFullOnlyWhileTheMeshIsVisible () {
		Play.Level(0);
		EnemyScript ak = Play.Enemy(0);
		IKSolverFullBodyBiped solver = ak.GetComponent<FullBodyBipedIK>().solver;
		// Zeroing the weight each time shows whether a frame resets it: it returns to 1 while the
		// skinned mesh renderer is enabled and stays 0 once the renderer is off.
		solver.IKPositionWeight = 0;
		Play.Hold("1");
		Assert.Equal(1f, solver.IKPositionWeight);
		ak.GetComponent<EnemyCPUCull>().smRenderer.enabled = false;
		solver.IKPositionWeight = 0;
		Play.Hold("1");
		Assert.Equal(0f, solver.IKPositionWeight);
	}

	[Fact]
	public void BloodSystemLogsAParticleCollision () {
		Play.Level(0);
		GameObject blood = Play.Enemy(0).GetComponentsInChildren<BloodSystemScript>()[0].gameObject;
		// The console writer is swapped for a StringWriter and restored in finally;
		// RequireReceiver makes the call fail if no component handles the message.
		TextWriter console = System.Console.Out;
		StringWriter log = new StringWriter();
		System.Console.SetOut(log);
		try {
			blood.SendMessage("OnParticleCollision", GameManager.playerColliderGlobal.gameObject, SendMessageOptions.RequireReceiver);
		} finally {
			System.Console.SetOut(console);
		}
		Assert.Equal("COLLISION", log.ToString().Trim());
	}
}
