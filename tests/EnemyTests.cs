/*
 * Loads the built levels and checks the enemies end to end: player bullets hitting them, their own
 * bullets hitting the player or another enemy, patrolling, spotting, hearing, fleeing, fire rates,
 * death and the move to the next level. Most steps run frames with Play.Hold, whose trailing
 * number is the count of frames. Private fields are reached through Play.Get and Play.Set.
 */
using System.Linq;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Bullet hits, the enemies' AI and death, and level flow.</summary>
public class EnemyTests {

	/// <summary>
	/// Slots 0 and 1 of the enemy pool as filled by the loaded level; level 1 counts a single
	/// enemy, so only slot 0 is used there.
	/// </summary>
	static EnemyScript Ak { get { return Play.Enemy(0); } }
	static EnemyScript Spas { get { return Play.Enemy(1); } }

	static GameObject Gun (EnemyScript e) { return Play.Get<GameObject>(e, "gunObject"); }

	/// <summary>
	/// Counts pool slots marked in use whose object has the EnemyBullet tag, so a test can measure
	/// how many bullets one shot takes.
	/// </summary>
	static int EnemyBulletsInUse () {
		return GameManager.bullets.Count(b => b.inUse && b.gObject.tag == "EnemyBullet");
	}

	/// <summary>
	/// A 60 × 4 × 1 box centred at (0, 2, 10), spanning x from -30 to 30 and y from 0 to 4, used to
	/// block the line of sight.
	/// </summary>
	static void Wall () {
		GameObject wall = new GameObject("Wall", typeof(BoxCollider));
		wall.transform.position = new Vector3(0, 2, 10);
		wall.GetComponent<BoxCollider>().size = new Vector3(60, 4, 1);
	}

	[Fact]
	public void PlayerBulletsDamageTheEnemyHitHeadshotsTimesFourAndAHalfAndShowTheHitMarker () {
		Play.Level(0);
		// Without their AI the enemies don't shoot back, so no bullet of theirs meets the player's.
		Ak.enabled = Spas.enabled = false;
		Image marker = GameManager.Instance.hitMarker;
		Play.Hold("mousey=-0.2 1");
		Play.Hold("30");
		Play.Hold("mouse0 1");
		// Waits up to ten frames for the bullet to land; the marker's alpha stays zero until then.
		for (int i = 0; i < 10 && marker.color.a == 0; i++) Play.Hold("1");
		// A body hit takes 24 from 100. The marker reads 0.95, one frame into a fade of 0.05 a
		// frame, so the 19 frames below bring it to exactly zero.
		Assert.Equal(76f, Ak.health);
		Assert.Equal(0.95f, marker.color.a, 3);
		Assert.InRange(marker.rectTransform.position.x, Screen.width / 2f - 40, Screen.width / 2f + 40);
		// Slot 49 is the pool's first draw, and it is already back in the pool after the hit.
		Assert.False(GameManager.bullets[49].inUse);
		Play.Hold("19");
		Assert.Equal(0f, marker.color.a);

		Play.Hold("mousex=-0.06 mousey=0.2667 1");
		Play.Hold("30");
		Play.Hold("mouse0 1");
		Play.Hold("10");
		// A headshot deals 24 × 4.5 = 108, so health goes from 76 to -32.
		Assert.Equal(76f - 24f * 4.5f, Ak.health, 3);
	}

	[Fact]
	public void BulletsOnGrassRestartTheirParticlesAndOthersReturnAfterNineTenthsOfASecond () {
		Play.QuietLevel();
		Play.Hold("mousey=-1 1");
		Play.Hold("40");
		Play.Hold("mouse0 1");
		// The first draw is slot 49 again; the reference is kept to check its particles after the
		// slot is freed.
		GameManager.bulletObject grass = GameManager.bullets[49];
		Play.Hold("3");
		Assert.True(grass.particleSystem.isPlaying);
		Assert.False(GameManager.bullets[49].inUse);

		// Pitching up sends the next shot away from the grass, and it takes slot 0 from the other
		// end of the pool.
		Play.Hold("mousey=4 2");
		Play.Hold("40");
		Play.Hold("mouse0 1");
		Play.Hold("40");
		// In use 41 frames after the shot and free at 47 brackets 0.9 s at 0.02 s a frame, the
		// step the other timed pools here also fit.
		Assert.True(GameManager.bullets[0].inUse);
		Play.Hold("6");
		Assert.False(GameManager.bullets[0].inUse);
	}

	[Fact]
	public void EnemyBulletsHurtThePlayerTwiceAsMuchAboveTheOriginAndSkipEnemies () {
		Play.Level(1);
		EnemyScript sniper = Play.Enemy(0);
		Play.Hold("55");
		GameObject gun = Gun(sniper);
		foreach (float y in new[] { 0.5f, 1.7f }) {
			gun.transform.rotation = Quaternion.LookRotation(gun.transform.position - new Vector3(0, y, 0));
			// Setting the private fire timer past the cooldown lets FireBullet shoot at once.
			Play.Set(sniper, "timeSinceLastShot", 5f);
			Assert.True(sniper.FireBullet(GameManager.Instance.GetAvailableBullet()));
			Play.Hold("10");
		}
		// From the 400 the player starts with, ending at 100 means the two hits took 300, which
		// fits 100 for one point and twice that for the other.
		Assert.Equal(100f, Play.Player.health);

		// An enemy bullet that meets an enemy is skipped: no damage, and it stays out of the pool.
		Play.Level(0);
		Play.Hold("10");
		GameObject akGun = Gun(Ak);
		// The aim runs through the other enemy's head; the extra quarter turn about y is part of
		// aiming this gun.
		akGun.transform.rotation = Quaternion.LookRotation(akGun.transform.position - Spas.headTransform.position) * Quaternion.Euler(0, -90, 0);
		Play.Set(Ak, "timeSinceLastShot", 5f);
		int index = GameManager.Instance.GetAvailableBullet();
		Assert.True(Ak.FireBullet(index));
		Play.Hold("10");
		Assert.Equal(100f, Spas.health);
		// The bullet is neither returned nor carried on: it stays in use within a unit of the head
		// it met.
		Assert.True(GameManager.bullets[index].inUse);
		Assert.True((GameManager.bullets[index].gObject.transform.position - Spas.headTransform.position).magnitude < 1f);
	}

	[Fact]
	public void EnemyPatrolsSeesThePlayerChasesAndShoots () {
		Play.Level(0);
		Vector3 start = Ak.transform.position;
		Play.Hold("20");
		// Twenty frames in, the patrol has moved the enemy toward smaller z, and it has not yet
		// seen the player.
		Assert.True(Ak.transform.position.z < start.z);
		Assert.False(Ak.spottedPlayer);
		Play.Hold("80");
		Assert.True(Ak.spottedPlayer);
		Assert.Equal(EnemyScript.AIMoveAction.MovingToPlayer, Ak.currentMoveAction);
		// (0, 1, 0) is where the player stands in this level.
		Assert.Equal(new Vector3(0, 1, 0), Ak.lastSeenPlayerPosition);
		// Allows up to 300 more frames for the chase to end in a shot that lands; 400 is the
		// player's starting health.
		for (int i = 0; i < 300 && Play.Player.health == 400f; i++) Play.Hold("1");
		Assert.True(Play.Player.health < 400f);
	}

	[Fact]
	public void AWallHidesThePlayerButShotsAreHeardWithin35 () {
		Play.Level(0);
		Wall();
		Play.Hold("150");
		// After 150 frames behind the wall the enemy still has not spotted the player and keeps
		// guarding.
		Assert.False(Ak.spottedPlayer);
		Assert.Equal(EnemyScript.AIMoveAction.Guarding, Ak.currentMoveAction);

		// Other sounds are heard within 30, but not by their own source.
		Vector3 sound = Ak.transform.position + new Vector3(3, 0, 0);
		// The sound is 3 units from its source, and the source is this enemy, so only the other
		// enemy takes it as the player's position.
		GameManager.Instance.addSound(sound, 1f, Ak.gameObject);
		Play.Hold("15");
		Assert.Equal(sound, Spas.lastSeenPlayerPosition);
		// Vector3.zero stands for nothing heard, the value isSoundInRange returns when no sound is
		// in range.
		Assert.Equal(Vector3.zero, Ak.lastSeenPlayerPosition);

		// Fifteen frames of firing are heard by the guard, which then heads for the player's spot.
		Play.Hold("mouse0 15");
		Assert.Equal(EnemyScript.AIMoveAction.MovingToPlayer, Ak.currentMoveAction);
		Assert.Equal(new Vector3(0, 1, 0), Ak.lastSeenPlayerPosition);
	}

	[Fact]
	public void EnemyLosesThePlayerAfterThreeSecondsUnseen () {
		Play.Level(0);
		// With one enemy left, nothing else can spot the player.
		Object.Destroy(Spas.gameObject);
		Play.Hold("100");
		Assert.True(Ak.spottedPlayer);
		// Moving the player 80 units along x takes it out of sight, and the loop allows up to 600
		// frames for three seconds to run out.
		GameManager.playerColliderGlobal.transform.position = new Vector3(80, 1, 0);
		for (int i = 0; i < 600 && Ak.spottedPlayer; i++) Play.Hold("1");
		Assert.False(Ak.spottedPlayer);
		Assert.Equal(EnemyScript.AIMoveAction.Guarding, Ak.currentMoveAction);
	}

	[Fact]
	public void HurtEnemyChasesThenRunsBackToGuardOnceBelowHalf () {
		Play.Level(0);
		// Both enemies start at 100 health. At 60 the hurt enemy still chases; at 40, below half,
		// it flees to guard at speed 3.5.
		Ak.damagePerson(40, Ak.transform.position, Vector3.zero);
		Assert.Equal(EnemyScript.AIMoveAction.MovingToPlayer, Ak.currentMoveAction);
		Ak.damagePerson(20, Ak.transform.position, Vector3.zero);
		Assert.Equal(EnemyScript.AIMoveAction.RunningAwayToGuard, Ak.currentMoveAction);
		Assert.Equal(3.5f, Ak.GetComponent<NavMeshAgent>().speed);
	}

	[Fact]
	public void WeaponsFireFromThePoolAtTheirOwnRates () {
		Play.Level(0);
		Play.Hold("40");
		int before = EnemyBulletsInUse();
		Assert.True(Spas.FireBullet(GameManager.Instance.GetAvailableBullet()));
		// This enemy's single shot draws ten bullets from the pool, each dealing 12, and a second
		// call in the same frame is refused by its cooldown.
		Assert.Equal(before + 10, EnemyBulletsInUse());
		Assert.All(GameManager.bullets.Where(b => b.inUse && b.bulletScript.owner == Spas.gameObject), b => Assert.Equal(12f, b.bulletScript.damage));
		Assert.False(Spas.FireBullet(GameManager.Instance.GetAvailableBullet()));
		// The other enemy's shot draws one bullet; its next shot is refused after 4 frames and
		// accepted after 6, so its cooldown ends between them.
		Assert.True(Ak.FireBullet(GameManager.Instance.GetAvailableBullet()));
		Assert.Equal(before + 11, EnemyBulletsInUse());
		Play.Hold("4");
		Assert.False(Ak.FireBullet(GameManager.Instance.GetAvailableBullet()));
		Play.Hold("2");
		Assert.True(Ak.FireBullet(GameManager.Instance.GetAvailableBullet()));
	}

	[Fact]
	public void SniperShowsItsLaserFromTheMuzzle () {
		Play.Level(1);
		EnemyScript sniper = Play.Enemy(0);
		Play.Hold("30");
		// The laser's first point sits at the muzzle, the gun's muzzlePoint taken into world
		// space, and its second point lies more than a unit away.
		LineRenderer laser = Gun(sniper).GetComponent<LineRenderer>();
		Vector3 muzzle = Gun(sniper).transform.TransformPoint(Play.Get<Vector3>(sniper, "muzzlePoint"));
		Assert.True((laser.GetPosition(0) - muzzle).magnitude < 0.1f);
		Assert.True((laser.GetPosition(1) - muzzle).magnitude > 1f);
	}

	[Fact]
	public void AnimatorStateChangeMovesTheGunBetweenSpineAndHand () {
		Play.Level(0);
		FullBodyBipedIK ik = Ak.GetComponent<FullBodyBipedIK>();
		// Playing Run moves the gun to the right hand and drops the hand effector's weight to 0;
		// Walk returns it to the second spine bone with weight 1. One frame is enough for each
		// change to take effect.
		Ak.GetComponent<Animator>().Play("Run");
		Play.Hold("1");
		Assert.Same(ik.references.rightHand, Gun(Ak).transform.parent);
		Assert.Equal(0f, ik.solver.rightHandEffector.positionWeight);
		Ak.GetComponent<Animator>().Play("Walk");
		Play.Hold("1");
		Assert.Same(ik.references.spine[1], Gun(Ak).transform.parent);
		Assert.Equal(1f, ik.solver.rightHandEffector.positionWeight);
	}

	[Fact]
	public void DeadEnemyIsCountedGoesRagdollShowsThePopupAndIsRemovedAfter20Seconds () {
		Play.Level(0);
		EnemyScript ak = Ak;
		Object.Destroy(Spas.gameObject);
		// Damage of 200 is over the enemy's 100 health; the kill count and the switch to ragdoll,
		// with IK, animator and agent off, all happen within this call, before any frame runs.
		ak.damagePerson(200, ak.transform.position, Vector3.zero);
		Assert.Equal(1, GameManager.numEnemiesKilled);
		Assert.False(ak.GetComponent<FullBodyBipedIK>().enabled || ak.GetComponent<LookAtIK>().enabled);
		Assert.False(ak.GetComponent<Animator>().enabled || ak.GetComponent<NavMeshAgent>().enabled);
		// The death sound is one of three clips, set on the gun's audio source.
		Assert.Contains(Gun(ak).GetComponent<AudioSource>().clip, new[] { ak.deathSound1, ak.deathSound2, ak.deathSound3 });
		Assert.True(Gun(ak).GetComponent<BoxCollider>().enabled);
		Transform body = ak.GetComponentsInChildren<EnemyBodyPartScript>()[0].transform;
		// The body parts turn non-kinematic on the EnemyRagdoll layer and fall within 20 frames.
		Assert.False(body.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(LayerMask.NameToLayer("EnemyRagdoll"), body.gameObject.layer);
		float y = body.position.y;
		Play.Hold("20");
		Assert.True(body.position.y < y);
		Text popup = GameManager.overheadCanvasGlobal.GetComponentsInChildren<Text>().First(t => t.text == "ENEMY KILLED  100");
		Assert.Equal(1f, popup.color.a);
		// 20 + 975 = 995 frames is just short of 20 s at 0.02 s a frame, and 1005 is just past it.
		Play.Hold("975");
		Assert.True(ak != null);
		Play.Hold("10");
		Assert.True(ak == null);
	}

	[Fact]
	public void KillingEveryEnemyLoadsTheNextLevelThenWrapsToTheFirst () {
		Play.Level(0);
		Play.Hold("mouse1 1");
		Ak.damagePerson(200, Vector3.zero, Vector3.zero);
		// With one enemy still alive, the level stays loaded.
		Play.Hold("2");
		Assert.Equal(0, Application.loadedLevel);
		Spas.damagePerson(200, Vector3.zero, Vector3.zero);
		// Killing the last enemy loads level 1 within a frame.
		Play.Hold("mouse1 1");
		Assert.Equal(1, Application.loadedLevel);
		Play.Hold("1");
		// The new level restarts its counts, clears the aim button flag and leaves no bullet in
		// use.
		Assert.Equal(0, GameManager.numEnemiesKilled);
		Assert.Equal(1, GameManager.numEnemiesInLevel);
		Assert.False(GameManager.adsButtonActive);
		Assert.DoesNotContain(GameManager.bullets, b => b.inUse);
		// Killing level 1's only enemy wraps back to level 0, which has two.
		Play.Enemy(0).damagePerson(200, Vector3.zero, Vector3.zero);
		Play.Hold("2");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Equal(2, GameManager.numEnemiesInLevel);
	}
}
