using System;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The engine's part: the levels' scenes, built in code with the objects, prefabs, HUD and layer names
/// that the scripts look up (level 0: an AK47 and a SPAS12 enemy; level 1: a SniperRifle enemy), and
/// the typed input. Art is a blank placeholder: sounds are silent clips, meshes and textures are none.
/// </summary>
public static class Levels {

	public static void Register () {
		string[] layers = { "Player", "Enemy", "EnemyRagdoll", "PlayerBullet", "EnemyBullet" };
		for (int i = 0; i < layers.Length; i++)
			Engine.SetLayerName(8 + i, layers[i]);
		Engine.levels.Clear();
		Engine.levels.Add(() => Build(new Vector3(0, 0, 20), EnemyScript.WeaponType.AK47, new Vector3(8, 0, 30), EnemyScript.WeaponType.SPAS12));
		Engine.levels.Add(() => Build(new Vector3(0, 0, 40), EnemyScript.WeaponType.SniperRifle));
	}

	/// <summary>Holds what the line names and returns for how many frames (1 when it names none).</summary>
	public static int Hold (string line) {
		Engine.keys.Clear();
		Engine.axes.Clear();
		Engine.mouseButtons[0] = Engine.mouseButtons[1] = false;
		int frames = 1;
		foreach (string word in line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)) {
			string w = word.ToLowerInvariant();
			int n;
			if (int.TryParse(w, out n)) frames = n;
			else if (w == "mouse0" || w == "mouse1") Engine.mouseButtons[w[5] - '0'] = true;
			else if (w.StartsWith("mousex=") || w.StartsWith("mousey=")) {
				Engine.axes[w[5] == 'x' ? "Mouse X" : "Mouse Y"] = float.Parse(w.Substring(7), System.Globalization.CultureInfo.InvariantCulture);
			}
			else Engine.keys.Add(w);
		}
		return frames;
	}

	public static string Status () {
		PlayerScript p = GameManager.playerScript;
		Camera cam = Camera.main;
		return string.Format(System.Globalization.CultureInfo.InvariantCulture,
			"level {0} | health {1} | ammo {2} | killed {3}/{4} | pos {5} | fov {6:F1}",
			Application.loadedLevel, p.healthText.text, p.ammoText.text, GameManager.numEnemiesKilled,
			GameManager.numEnemiesInLevel, GameManager.playerColliderGlobal.transform.position, cam != null ? cam.fieldOfView : 0f);
	}

	static GameObject Make (string name, Transform parent, Vector3 localPosition, params Type[] components) {
		GameObject go = new GameObject(name, components);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		return go;
	}

	static AudioClip Clip (string name, float seconds) {
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	static T Ui<T> (string name, Transform canvas, Vector2 size, float alpha) where T : Graphic {
		GameObject go = Make(name, canvas, Vector3.zero, typeof(RectTransform), typeof(T));
		go.GetComponent<RectTransform>().sizeDelta = size;
		T g = go.GetComponent<T>();
		g.color = new Color(1, 1, 1, alpha);
		return g;
	}

	static Text Label (string name, Transform canvas, string text) {
		Text t = Ui<Text>(name, canvas, new Vector2(200, 50), 1);
		t.text = text;
		t.fontSize = 30;
		return t;
	}

	static void Build (Vector3 enemyAt, EnemyScript.WeaponType weapon, Vector3 secondAt = default(Vector3), EnemyScript.WeaponType? second = null) {
		GameObject ground = Make("Ground", null, new Vector3(0, -0.5f, 0), typeof(BoxCollider));
		ground.tag = "Grass";
		ground.GetComponent<BoxCollider>().size = new Vector3(400, 1, 400);

		// Prefabs.
		GameObject bullet = Make("Bullet", null, Vector3.zero, typeof(Rigidbody), typeof(CapsuleCollider), typeof(TrailRenderer),
			typeof(ParticleSystem), typeof(BulletScript), typeof(TrailRendererHelper));
		bullet.GetComponent<Rigidbody>().useGravity = false;
		CapsuleCollider capsule = bullet.GetComponent<CapsuleCollider>();
		capsule.radius = 0.05f;
		capsule.height = 1;
		capsule.direction = 2;
		bullet.GetComponent<TrailRenderer>().time = 0.1f;
		Engine.Prefab(bullet);
		GameObject impact = Engine.Prefab(Make("ImpactParticles", null, Vector3.zero, typeof(ParticleSystem)));
		GameObject hole = Engine.Prefab(Make("BulletHole", null, Vector3.zero));
		Text popup = Engine.Prefab(Make("Popup", null, Vector3.zero, typeof(RectTransform), typeof(Text))).GetComponent<Text>();
		popup.rectTransform.sizeDelta = new Vector2(400, 40);
		popup.fontSize = 24;
		GameObject gun = Make("EnemyGun", null, Vector3.zero, typeof(BoxCollider), typeof(AudioSource), typeof(AudioSource), typeof(LineRenderer));
		gun.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.2f, 1f);
		foreach (AudioSource a in gun.GetComponents<AudioSource>()) a.clip = Clip("EnemyShot", 0.3f);
		Make("LeftHandTarget", gun.transform, new Vector3(0, 0, 0.3f));
		Make("RightHandTarget", gun.transform, new Vector3(0, 0, -0.2f));
		Make("MuzzleFlash", gun.transform, new Vector3(0, 0, 0.6f));
		Engine.Prefab(gun);

		// The HUD.
		Transform canvas = Make("Canvas", null, Vector3.zero, typeof(RectTransform), typeof(Canvas)).transform;
		Text health = Label("HealthText", canvas, "100");
		Text ammo = Label("AmmoText", canvas, "");
		Image crosshair = Ui<Image>("Crosshair", canvas, new Vector2(20, 20), 1);
		Image hitMarker = Ui<Image>("HitMarker", canvas, new Vector2(40, 40), 0);
		Image hurtMarker = Ui<Image>("HurtMarker", canvas, new Vector2(200, 200), 0);
		Image blood = Ui<Image>("BloodOverlay", canvas, new Vector2(100, 100), 0);
		RawImage fade = Ui<RawImage>("BlackFade", canvas, new Vector2(100, 100), 0);
		Ui<Image>("ADSButton", canvas, new Vector2(100, 100), 1).gameObject.AddComponent<ADSScript>();
		Ui<Image>("FireButton", canvas, new Vector2(100, 100), 1).gameObject.AddComponent<ShootScript>();

		// The player: the camera is child 0, the gun under it.
		GameObject player = Make("Player", null, new Vector3(0, 1, 0), typeof(CharacterController));
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		GameObject cam = Make("Main Camera", player.transform, new Vector3(0, 0.6f, 0), typeof(Camera));
		cam.tag = "MainCamera";
		GameObject playerGun = Make("Gun", cam.transform, new Vector3(0.25f, -0.25f, 0.5f), typeof(Animation), typeof(AudioSource), typeof(AudioSource));
		playerGun.GetComponent<Animation>().clip = new AnimationClip { name = "Reload", length = 1.5f };
		foreach (AudioSource a in playerGun.GetComponents<AudioSource>()) a.clip = Clip("Shot", 0.2f);
		Make("MuzzleLight", playerGun.transform, new Vector3(0, 0, 0.6f), typeof(Light));
		Make("MuzzleFlash", playerGun.transform, new Vector3(0, 0, 0.6f));
		Transform muzzle = Make("MuzzlePoint", playerGun.transform, new Vector3(0, 0.05f, 0.6f)).transform;
		GameObject hitbox = Make("Hitbox", player.transform, Vector3.zero, typeof(BoxCollider));
		hitbox.tag = "Player";
		hitbox.layer = player.layer;
		hitbox.GetComponent<BoxCollider>().size = new Vector3(0.8f, 1.8f, 0.8f);
		GameObject foot = Make("FootSensor", player.transform, new Vector3(0, -1, 0), typeof(BoxCollider), typeof(PlayerFootSensorScript));
		foot.GetComponent<BoxCollider>().isTrigger = true;
		foot.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.2f, 0.4f);
		PlayerScript ps = cam.AddComponent<PlayerScript>();
		ps.gunObject = playerGun;
		ps.muzzlePoint = muzzle;
		ps.adsLocalGunPosition = new Vector3(0, -0.15f, 0.35f);
		ps.bloodScreenOverlay = blood;
		ps.healthText = health;
		ps.ammoText = ammo;
		ps.crosshair = crosshair;
		ps.hurtMarker = hurtMarker;
		cam.AddComponent<DesaturateEffect>();

		GameManager gm = Make("GameManager", null, Vector3.zero).AddComponent<GameManager>();
		gm.agentDestination = Make("AgentDestination", null, Vector3.zero).transform;
		gm.bulletPrefab = bullet;
		gm.playerCollider = player.GetComponent<CharacterController>();
		gm.particlePrefab = impact;
		gm.blackFadeImage = fade;
		gm.overheadCanvas = canvas.GetComponent<Canvas>();
		gm.bulletHole = hole;
		gm.popupTextPrefab = popup;
		gm.hitMarker = hitMarker;
		gm.crosshair = crosshair;

		Enemy(enemyAt, weapon, gun);
		if (second.HasValue) Enemy(secondAt, second.Value, gun);
	}

	static void Enemy (Vector3 at, EnemyScript.WeaponType weapon, GameObject gunPrefab) {
		GameObject root = Make("Enemy" + weapon, null, at, typeof(Animator), typeof(NavMeshAgent), typeof(FullBodyBipedIK), typeof(LookAtIK));
		root.transform.rotation = Quaternion.Euler(0, 180, 0);
		NavMeshAgent agent = root.GetComponent<NavMeshAgent>();
		agent.speed = 2f;
		Make("Blood", root.transform, new Vector3(0, 1, 0), typeof(ParticleSystem), typeof(BloodSystemScript));
		GameObject body = Make("Body", root.transform, new Vector3(0, 0.9f, 0), typeof(BoxCollider), typeof(Rigidbody), typeof(EnemyBodyPartScript));
		body.GetComponent<BoxCollider>().size = new Vector3(0.6f, 1.2f, 0.4f);
		GameObject head = Make("Head", root.transform, new Vector3(0, 1.7f, 0), typeof(BoxCollider), typeof(Rigidbody), typeof(EnemyBodyPartScript));
		head.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		Transform hips = Make("Hips", root.transform, new Vector3(0, 1, 0)).transform;
		Transform spine = Make("Spine1", hips, new Vector3(0, 0.2f, 0)).transform;
		Transform hand = Make("RightHand", spine, new Vector3(0.3f, 0, 0.3f)).transform;
		SkinnedMeshRenderer mesh = Make("Mesh", root.transform, Vector3.zero, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
		Make("Marker", root.transform, new Vector3(0, 2.2f, 0), typeof(CameraFacingBillboard)).GetComponent<CameraFacingBillboard>().objectScale = 0.1f;

		FullBodyBipedIK ik = root.GetComponent<FullBodyBipedIK>();
		ik.references.spine = new[] { hips, spine };
		ik.references.rightHand = hand;
		EnemyScript enemy = root.AddComponent<EnemyScript>();
		enemy.weaponEquipped = weapon;
		enemy.aimRaycastMask = LayerMask.GetMask("Default", "Player");
		enemy.gunPrefab = gunPrefab;
		enemy.deathSound1 = Clip("Death1", 1);
		enemy.deathSound2 = Clip("Death2", 1);
		enemy.deathSound3 = Clip("Death3", 1);
		enemy.patrolWaypoints = new[] {
			Make("Waypoint", null, at + new Vector3(0, 0, -4)).transform,
			Make("Waypoint", null, at + new Vector3(0, 0, 4)).transform
		};
		enemy.headTransform = head.transform;
		enemy.spineTransform = spine;
		enemy.currentMoveAction = EnemyScript.AIMoveAction.Guarding;
		body.GetComponent<EnemyBodyPartScript>().enemyScript = enemy;
		head.GetComponent<EnemyBodyPartScript>().enemyScript = enemy;
		foreach (Rigidbody r in root.GetComponentsInChildren<Rigidbody>()) r.isKinematic = true;
		root.AddComponent<EnemyCPUCull>().smRenderer = mesh;
	}
}
